/*
 * Opens a custom layout for the story scene that a caller stored statically through SetUp, which
 * must run before Enter.
 */
using UnityEngine;

public class UIScreen_Story : UIFrontEndScreen
{
	[SerializeField]
	private PTUICustomLayoutGroup m_customLayoutContainer = null;

	//----------------------------------------------------------
	//Fields
	private static StoryScene m_currentScene;

	public static void SetUp(StoryScene scene)
	{
		m_currentScene = scene;
	}

	public override void Enter()
	{
		m_customLayoutContainer.Open(m_currentScene.CustomScene);
		base.Enter();
	}
}
