/*
 * Shows how many patrol medals the player holds, formatted through the localized integer format.
 */
using UnityEngine;
using TMPro;

public class PatrolsDisplay : MonoBehaviour
{
    [SerializeField]
    private PTTextMeshPro m_numberText;

    public void Refresh()
    {
        int patrolMedals = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
        m_numberText.text = string.Format(GameText.Get("STR_FORMAT_INT"), patrolMedals);
    }
}
