/*
 * Sets one shield-charge image's fill amount, from 0 empty to 1 full.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDShieldCharge : MonoBehaviour {

	public Image m_fill;

	public void SetState( float fill )
	{
		m_fill.fillAmount = fill;
	}
}
