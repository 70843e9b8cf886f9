/*
 * Shows or hides an objective element by whether the selected mission's level has a challenge with
 * the serialized m_objective ID. Refresh does the check; Select only looks up the selected level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObjective : MonoBehaviour
{
    [SerializeField]
    private string m_objective;
    [SerializeField]
    private Image[] m_medalIcons;

    public void Refresh()
    {
		int selectedMissionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
		GameDataChallenge challenge = GameData.GetInstance().GetLevel(selectedMissionIndex).GetChallenge(m_objective);
        // A missing challenge hides the whole object.
        if (challenge == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public void Select()
    {
		int selectedMissionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
		GameDataLevel level = GameData.GetInstance().GetLevel(selectedMissionIndex);
	}
}
