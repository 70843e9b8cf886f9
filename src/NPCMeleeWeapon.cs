/*
 * Each frame asks the large enemy whether it is in melee or meleeable, swaps the inactive and
 * active weapon objects only when that answer flips, and while active scrolls the blade texture by
 * writing _MainTex_ST.
 */
using UnityEngine;

public class NPCMeleeWeapon : MonoBehaviour 
{
	public AttackableLargeEnemy m_largeEnemy;

	public GameObject m_InactiveObject;
	public GameObject m_ActiveObject;

	public Renderer m_UVScrollingBlade;
	public float m_UVScrollRate = 2.0f;
	private Vector4 m_vUVScroll = new Vector4(1.0f,1.0f,0.0f,0.0f);

	private bool m_meleeWeaponIsActive;

	void Update () 
	{
		bool bMeleeWeaponIsActive = m_largeEnemy.IsInMeleeOrMeleeable();

		if( m_meleeWeaponIsActive != bMeleeWeaponIsActive )
		{
			m_InactiveObject.SetActive(!bMeleeWeaponIsActive);
			m_ActiveObject.SetActive(bMeleeWeaponIsActive);
		}

		m_meleeWeaponIsActive = bMeleeWeaponIsActive;

		if( m_meleeWeaponIsActive && m_UVScrollingBlade != null )
		{
			m_vUVScroll.w += (Time.deltaTime * m_UVScrollRate);
			// Wraps the offset by one, so 0.98 plus a 0.05 step becomes 0.03.
			if( m_vUVScroll.w > 1.0f )
			{
				m_vUVScroll.w -= 1.0f;
			}

			m_UVScrollingBlade.material.SetVector("_MainTex_ST",m_vUVScroll);
		}
	}
}
