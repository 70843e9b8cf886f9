/*
 * Swaps an Image between two assigned sprites. Toggle(true) shows the ON sprite and false shows
 * the OFF one, while SetSprites replaces both at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTSpriteToggle : MonoBehaviour 
{
	[SerializeField] 	private Image 	m_imageToToggle;
	[SerializeField] 	private Sprite 	m_ONsprite;
	[SerializeField] 	private Sprite 	m_OFFsprite;

	
	public void Toggle( bool toggleValue )
	{

		m_imageToToggle.sprite = (toggleValue == false) ? m_OFFsprite : m_ONsprite;
	}

	public void SetSprites( Sprite on, Sprite off)
	{
		m_ONsprite = on;
		m_OFFsprite = off;
	}
}
