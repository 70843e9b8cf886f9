/*
 * Fills a supply-drop crate card from a PremiumCrate: the title, description and minimum gear
 * score for the crate quality, one price per paid button, and a cosmetics note. SetPackFree then
 * swaps the paid buttons for a single free button, or back again, and the getters return the crate
 * and the free flag.
 */
using UnityEngine;

/// <summary>
/// Supply drop pack UI class
/// </summary>
public class UISupplyDropsPackPanel : MonoBehaviour
{
	[SerializeField]
	private PTTextMeshPro	m_titleText;

	[SerializeField]
	private PTTextMeshPro	m_descriptionText;

	[SerializeField]
	private PTTextMeshPro	m_gearScoreText;

	[SerializeField]
	private PTTextMeshPro[]	m_priceText;

	[SerializeField]
	private GameObject[]	m_buttons;

	[SerializeField]
	private PTTextMeshPro	m_freeText;

	[SerializeField]
	private GameObject		m_freeButton;

	[SerializeField]
	private GameObject		m_itemCosmetics;

	private PremiumCrate	m_premiumPack;

	private bool			m_isFree;

	//--------------------------------------------------------------------------
	public void SetUp( PremiumCrate premiumCrate )
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();

		m_premiumPack = premiumCrate;

		string tmproColor =  InventoryItem.GetTMProColor( InventoryItem.GetQualityColor( premiumCrate.ItemQuality ) );

		m_titleText.text = SupplyDrop.GetCrateTitle( premiumCrate.ItemQuality );
		m_descriptionText.text = SupplyDrop.GetDescription( premiumCrate.ItemQuality );

		// The gear score comes from the player's current level and the crate quality, and the
		// format string takes the quality colour tag as its first argument.
		int gearScore = InventoryItem.CalcGearScore( playerData.GetCurrentLevel(), premiumCrate.ItemQuality );
		m_gearScoreText.text = string.Format( GameText.Get( "STR_SUPPLY_DROP_MIN_GEARSCORE" ), tmproColor, gearScore );

		// SetUp always restores the paid buttons without changing m_isFree, so SetPackFree must be
		// called after SetUp when the crate is free.
		for( int index = 0; index < m_buttons.Length; ++index )
		{
			m_buttons[index].SetActive( true );
		}
		m_freeButton.SetActive( false );
		
		for( int index = 0; index < m_priceText.Length; ++index )
		{
			// Price text i uses PremiumPacks[i], so the crate needs at least as many packs as
			// there are price texts.
			m_priceText[index].text = GameText.GetCurrencyString( m_premiumPack.CurrencyType, m_premiumPack.PremiumPacks[index].Cost );
		}

		//don't show cosmetic words
		if( gameData.GetUnlockDefs().IsAllItemsUnlocked( "STR_UNLOCK_PREMIUM_CRATE" ) )
		{
			// The cosmetics note hides once every item under this unlock id is unlocked.
			m_itemCosmetics.SetActive( false );
		}
		else
		{
			m_itemCosmetics.SetActive( true );
		}
	}

	//--------------------------------------------------------------------------
	public void SetPackFree( bool isFree )
	{
		m_isFree = isFree;

		if( isFree )
		{
			for (int index = 0; index < m_buttons.Length; ++index)
			{
				m_buttons[index].SetActive( false );
			}
			m_freeButton.SetActive( true );

			m_freeText.text = GameText.Get( "STR_SHOP_FREE" );
		}
		else
		{
			m_freeButton.SetActive( false );
			for (int index = 0; index < m_buttons.Length; ++index)
			{
				m_buttons[index].SetActive( true );
			}
		}
	}

	//--------------------------------------------------------------------------
	public bool IsPackFree()
	{
		return m_isFree;
	}

	//--------------------------------------------------------------------------
	public PremiumCrate GetPremiumPack()
	{
		return m_premiumPack;
	}
}
