/*
 * Fills a notification with an achievement's localised name and description, and reports its
 * expiry through the static Achievement.DisplayFinishedCallback.
 */
using UnityEngine;

public class UIAchievementNotification : UINotification
{
    [SerializeField]
    TMPro.TextMeshProUGUI m_achievementTitle;

    [SerializeField]
    TMPro.TextMeshProUGUI m_achievementDescription;

    public void SetUp(Achievement achievement)
    {
        m_achievementTitle.text = GameText.Get(achievement.Name);
        m_achievementDescription.text = GameText.Get(achievement.Description);
    }


    public override void OnExpiry()
    {
        Achievement.DisplayFinishedCallback();
    }
}
