/*
 * Routes mission dialog requests to one of three popup slots: left, right and bottom. The first
 * instance to wake becomes the static instance returned by GetInstance. ShowDialog is ignored
 * while the player is dead, picks the popup for the requested position and converts the duration
 * enum to seconds before showing it. Reset and ClearDialogs forward to every popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDMissionDialog : MonoBehaviour
{
    const float k_fShortTTL = 2f;
    const float k_fMediumTTL = 4f;
    const float k_fLongTTL = 6f;

    private static HUDMissionDialog s_Instance;

    [SerializeField] private HUDMissionDialogPopup m_LeftMissionDialog;
    [SerializeField] private HUDMissionDialogPopup m_RightMissionDialog;
    [SerializeField] private HUDMissionDialogPopup m_BottomMissionDialog;

	private void Awake()
	{
       
        // Only the first instance registers; later ones stay unregistered.
        if (s_Instance == null)
        {
            s_Instance = this;
        }
    }

    public static HUDMissionDialog GetInstance()
    {
        return s_Instance;
    }

    public void Reset()
    {
        m_LeftMissionDialog.Reset();
        m_RightMissionDialog.Reset();
        m_BottomMissionDialog.Reset();
    }

    public void ClearDialogs()
    {
        m_LeftMissionDialog.Clear(true);
        m_RightMissionDialog.Clear(true);
        m_BottomMissionDialog.Clear(true);
    }

    public void ShowDialog(EMissionDialogPosition eDialogPos, Sprite sDialogSprite, string sDialogTextID, EMissionDialogPositionTimeToLive eDuration)
    {
        // No dialogs are shown while the player is dead.
        if (Game.GetInstance().GetPlayer().IsDead())
        {
            return;
        }

        HUDMissionDialogPopup pCorrectDialog = null;

        if (eDialogPos == EMissionDialogPosition.Left)
        {
            pCorrectDialog = m_LeftMissionDialog;
        }

        if (eDialogPos == EMissionDialogPosition.Right)
        {
            pCorrectDialog = m_RightMissionDialog;
        }

        if (eDialogPos == EMissionDialogPosition.Bottom)
        {
            pCorrectDialog = m_BottomMissionDialog;
        }

        // An unmatched position leaves no popup, so the request is dropped.
        if (pCorrectDialog != null)
        {
            float fDialogDuration = GetTimeFromEnumDuration(eDuration);
            pCorrectDialog.Show(sDialogSprite, sDialogTextID, fDialogDuration, false, null, false);
        }
    }

    /// <summary>
    /// Short, Medium and Long map to 2, 4 and 6 seconds and None maps to -1; any other value falls
    /// through to 0.
    /// </summary>
    private float GetTimeFromEnumDuration (EMissionDialogPositionTimeToLive eDuration)
    {
        float duration = 0;
        switch (eDuration)
        {
            case (EMissionDialogPositionTimeToLive.Short):
             duration = k_fShortTTL;
            break;

            case (EMissionDialogPositionTimeToLive.Medium):
             duration = k_fMediumTTL;
             break;

            case (EMissionDialogPositionTimeToLive.Long):
             duration = k_fLongTTL;
            break;

            case (EMissionDialogPositionTimeToLive.None):
             duration = -1;
            break;
        }

        return duration;
    }
}
