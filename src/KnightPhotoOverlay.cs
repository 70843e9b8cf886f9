/*
 * Setup copies the player's knight name (upper-cased) and current level into two text fields, and
 * formats the main knight state's total gear score into the third.
 */
using UnityEngine;
using TMPro;

public class KnightPhotoOverlay : MonoBehaviour
{
	/**
	 * Public Variables
	 */
	public PTTextMeshPro m_knightName;
	public PTTextMeshPro m_knightLevel;
	public PTTextMeshPro m_knightGearRating;
	
	/**
	 * Public Functions
	 */	
	public void Setup ()
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		
		m_knightName.text = dataPlayer.GetKnightName().ToUpper();
		m_knightLevel.text = dataPlayer.GetCurrentLevel().ToString();
		
		KnightState knight = GameData.GetInstance().GetMainKnightState();
		m_knightGearRating.text = GameText.GetGearScoreString( knight.CalcTotalGearScore() );
	}
}
