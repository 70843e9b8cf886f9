/*
 * Fills the player info panel from the current player data: an optional level title and three
 * columns of stat text produced by the player's stats. The null check covers only the title, so
 * the three value fields must be assigned.
 */
using UnityEngine;

public class PlayerInfoPanel : MonoBehaviour
{
	public RectTransform Frame;
	public PTTextMeshPro Title;
	public PTTextMeshPro ValuesLeft;
	public PTTextMeshPro ValuesCentre;
	public PTTextMeshPro ValuesRight;

	public void Show()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		PlayerStats stats = playerData.GetStats();
		if (Title != null)
		{
			Title.text = string.Format(GameText.Get("STR_LEVEL_X_KNIGHT"), playerData.GetCurrentLevel());
		}
		ValuesLeft.text = stats.GetInfoPanelText_SplitLeft();
		ValuesCentre.text = stats.GetInfoPanelText_SplitCentre();
		ValuesRight.text = stats.GetInfoPanelText_SplitRight();
		UpdateBounds();
	}

	private void UpdateBounds()
    {
	}
}
