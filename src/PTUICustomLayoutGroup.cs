/*
 * Holds several layouts. Open deactivates all of them and opens every one whose LayoutName equals
 * the scene's Layout. The scene and the matched index are static, so all groups share them, and if
 * several layouts match, the last index is kept.
 */
using UnityEngine;

public class PTUICustomLayoutGroup : MonoBehaviour
{
	[SerializeField] private PTUICustomLayout[] m_groups;
	private static PTUICustomLayoutScene m_currentScene;
	private static int m_currentSceneIndex;

	public virtual void Open(PTUICustomLayoutScene scene)
	{
		m_currentScene = scene;

		for(int index = 0; index < m_groups.Length; index++)
		{
			m_groups[index].gameObject.SetActive( false );

			if(m_groups[index].LayoutName == m_currentScene.Layout)
			{
				m_currentSceneIndex = index;
				m_groups[index].Open(m_currentScene);
			}
		}
	}

	public PTUICustomLayout GetLayout(int index)
	{
		return m_groups[index];
	}

	public PTUICustomLayout GetCurrentLayout()
	{
		return m_groups[m_currentSceneIndex];
	}
}
