/*
 * Drives a set of sprite toggles so that only the one at the given index shows its ON sprite.
 * SetTogglesManually rebuilds the array and leaves nulls for objects without a PTSpriteToggle,
 * which TriggerRefresh skips.
 */
using UnityEngine;

public class PTUIIndexBasedSpriteToggler : MonoBehaviour 
{
	[SerializeField]private PTSpriteToggle[] m_spriteToggles;

	public void TriggerRefresh( int index )
	{
		for( int i=0; i<m_spriteToggles.Length; i++ )
		{
			if( m_spriteToggles[i] != null )
				m_spriteToggles[i].Toggle( i == index );
		}
	}

	public void SetTogglesManually(GameObject[] objectArray)
	{
		m_spriteToggles = new PTSpriteToggle[ objectArray.Length ];
		for( int i=0; i<objectArray.Length; i++)
		{
			PTSpriteToggle st =  objectArray[i].GetComponent<PTSpriteToggle>();
			if(st != null)
			{
				m_spriteToggles[i] = st;
			}
		}
	}
}
