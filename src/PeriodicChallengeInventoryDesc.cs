/*
 * Fills a panel describing the active periodic challenge's loadout: an intro line with the
 * challenge level, four rows for the gun, cannon, carapace and melee slots, and a livery
 * thumbnail. Init reads the active challenge from GameData and asks the inventory for the weapon
 * list built from the challenge's item quality, level and seed. It then pairs each item with the
 * sprite selected by the matching weapon loadout entry.
 */
using UnityEngine;

public class PeriodicChallengeInventoryDesc : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.RawImage m_liveryImg = null;

	[SerializeField] private PTTextMeshPro m_introText;

	/// <summary>
	/// Indexed by the integer value of each weapon loadout entry, so it needs a sprite for every
	/// value a loadout can contain.
	/// </summary>
	[SerializeField] private Sprite[] m_itemSubTypeSprites = null;
	[SerializeField] private PeriodicChallengeInventoryDescListItem m_gunDescItem = null;
	[SerializeField] private PeriodicChallengeInventoryDescListItem m_cannonDescItem = null;
	[SerializeField] private PeriodicChallengeInventoryDescListItem m_CarapaceDescItem = null;
	[SerializeField] private PeriodicChallengeInventoryDescListItem m_meleeDescItem = null;

	public void Init()
	{
		GameDataPeriodicChallengeBase data = GameData.GetInstance().GetActivePeriodicChallenge();

		m_introText.text = string.Format(GameText.Get("STR_DAILY_KNIGHT_INTRO_DESC"), data.Level);

		WargearLiveryData wld = WargearDatabase.GetInstance().GetLivery(data.GetLiveryID());


		// Items are read by position 0 to 3 below, matching loadout entries 0 to 3, so the list
		// and the loadout each need at least four entries or the indexing throws.
		System.Collections.Generic.List<InventoryItem> items = GameData.GetInstance().GetInventory().PeakAtDailyChallengeWeapons(
			data.ItemQuality,
			data.Level,
			data.Seed);

		m_gunDescItem.Init(
			m_itemSubTypeSprites[(int)data.GetWeaponLoadout()[0]],
			items[0].GetNameText(),
			items[0].CalcGearScore(),
			items[0].GetQualityColor());

		m_cannonDescItem.Init(
			m_itemSubTypeSprites[(int)data.GetWeaponLoadout()[1]],
			items[1].GetNameText(),
			items[1].CalcGearScore(),
			items[1].GetQualityColor());


		m_CarapaceDescItem.Init(
			m_itemSubTypeSprites[(int)data.GetWeaponLoadout()[2]],
			items[2].GetNameText(),
			items[2].CalcGearScore(),
			items[2].GetQualityColor());

		m_meleeDescItem.Init(
			m_itemSubTypeSprites[(int)data.GetWeaponLoadout()[3]],
			items[3].GetNameText(),
			items[3].CalcGearScore(),
			items[3].GetQualityColor());

		// Uses the livery record fetched before the item rows were built.
		m_liveryImg.texture = WargearDatabase.GetInstance().LoadLiveryThumbnail(wld);
	}
}
