/*
 * The overall gear rating button. Pressing it selects ItemSlot.None on the wargear screen, and
 * Refresh shows whether it is selected and formats the player's total gear score into the rating
 * label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//=================================================================================
// Overall score slot at the top left of the Wargear screen
//=================================================================================

public class WargearOverallSlot : MonoBehaviour
{
	//-------------------------------------------------------------
	// Public members
	//-------------------------------------------------------------
	public	TextMeshProUGUI		m_gearRating;
	public	Image				m_selectedImage;

	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	public void OnPressed()
	{
		// ItemSlot.None selects the overall view rather than a single equipment slot.
		UIScreen_Wargear.GetInstance().OnSlotButtonPressed(ItemSlot.None);
	}

	public void Refresh(bool bSelected)
	{
		m_selectedImage.gameObject.SetActive(bSelected);
		int gearScore = GameData.GetInstance().GetPlayerData().GetGearScore();
		m_gearRating.text = string.Format(GameText.Get("STR_GEAR_RATING_X"), gearScore);
	}
}
