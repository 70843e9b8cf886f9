using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Display all buffs on some kind of bar
public class HUDBuffBar : MonoBehaviour
{
	/// <summary>
	/// Consumable widgets are toggled each frame to match whether their game data says they are
	/// active.
	/// </summary>
	public HUDConsumable[] m_consumables;
	public HUDBuff[]	m_buffs;
	public HUDBuffIcon[] m_icons;

	private List< ItemEffect >		m_activeBuffs	= new List< ItemEffect >( 8 );

	public void	Reset()
	{
	}

	public void	Process( float timeStep )
	{
		ItemEffects itemEffects	= ItemEffects.GetInstance();

		// Activate / deactivate consumables
		for ( int i = 0; i < m_consumables.Length; ++i )
		{
			EConsumable		csm		= m_consumables[i].m_consumable;
			GameDataConsumable cgd	= GameData.GetInstance().GetConsumables().Get( csm );

			bool			bActive	= cgd.IsCurrentlyActive();

			// Activate / deactivate only when it changes
			if ( bActive != m_consumables[i].gameObject.activeInHierarchy )
			{
				m_consumables[i].gameObject.SetActive( bActive );
			}
		}

		// Clear the buffs
		m_activeBuffs.Clear();

		// Check each unique ItemEffect
		for ( int i = 0; i < 8; ++i )
		{
			// Get the item effect by its EItemEffectType enum
			ItemEffect		buff		= itemEffects.GetEffect( (EItemEffectType)i );
			// An effect counts as active only when it has a non-default trigger and a positive
			// active percentage.
			if (buff.GetTrigger() != default( EItemEffectTrigger ) && buff.GetActivePercentage() > 0.0f)
			{
				m_activeBuffs.Add( buff );
			}
		}
	}
}

[System.Serializable]
public class HUDBuffIcon
{
	public EItemEffectType	effect;		// Which item effect shows this icon
	public Sprite			icon;		// Image to display when this buff is active
}
