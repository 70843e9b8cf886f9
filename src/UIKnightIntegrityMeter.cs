/*
 * Shows the player's structural integrity as a coloured meter whose glow pulses faster as
 * integrity drops. Each Update reads integrity, fixed at 1 while a periodic challenge is active,
 * maps it to a state from 0 to 3 using thresholds from CoreValues, toggles visibility when the
 * meter sits in the gameplay HUD, and recolours and pulses the images through Refresh.
 * RepairKnight queues the repair dialog with a blurred background.
 */
using UnityEngine;
using UnityEngine.UI;

//Used from the repair knight dialog, maynot have a life outside of perks dialog
public class UIKnightIntegrityMeter : MonoBehaviour
{
    /// <summary>
    /// Glow pulse rates in radians per second for states 1 to 3.
    /// </summary>
    private const float c_glowRateYellow = 3f;
    private const float c_glowRateOrange = 6f;
    private const float c_glowRateRed = 12f;
    private float m_integrity = -1f;
    public Image m_outerImage;
    public Image m_innerImage;
    public Image m_glowImage;
    public Color[] m_integrityColors;
    private int m_iState;
    [SerializeField]
    private bool m_isInGameplayHud;
    [SerializeField]
    private Image m_KnightHead;
    private bool m_isVisible;

    private void Update()
    {
        float integrity = 1f;
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            integrity = 1f;
        }
        else
        {
            integrity = GameData.GetInstance().GetPlayerData().GetStructuralIntegrity();
        }
        if (integrity != this.m_integrity)
        {
            this.m_iState = 0;
            // State 3 is below MH, state 2 below the midpoint of TFP and MH, state 1 below TFP,
            // else 0; with TFP 0.5 and MH 0.2 the midpoint is 0.35, so integrity 0.3 gives state
            // 2.
            if (integrity < CoreValues.Get().StrInt.MH)
            {
                this.m_iState = 3;
            }
            else if (integrity < ((CoreValues.Get().StrInt.TFP + CoreValues.Get().StrInt.MH) * 0.5f))
            {
                this.m_iState = 2;
            }
            else if (integrity < CoreValues.Get().StrInt.TFP)
            {
                this.m_iState = 1;
            }
            // Only the HUD instance hides the meter at state 0 and shows the knight head in its
            // place.
            if (this.m_isInGameplayHud)
            {
                this.UpdateVisibility(this.m_iState);
            }
            this.Refresh();
        }
    }

    private void UpdateVisibility(int iState)
    {
        bool visible = iState > 0;
        // Images switch only when visibility changes; m_isVisible starts false, so a first state
        // of 0 leaves the scene's initial setup untouched.
        if (this.m_isVisible != visible)
        {
            this.m_outerImage.enabled = visible;
            this.m_innerImage.enabled = visible;
            this.m_glowImage.enabled = visible;
            this.m_KnightHead.enabled = !visible;
        }
        this.m_isVisible = visible;
    }

    private void Refresh()
    {
        bool glowing = this.m_iState > 0;
        float glowRate = 0f;
        switch (this.m_iState)
        {
            case 0:
                glowRate = 0f;
                break;

            case 1:
                glowRate = c_glowRateYellow;
                break;

            case 2:
                glowRate = c_glowRateOrange;
                break;

            case 3:
                {
                    glowRate = c_glowRateRed;
                    break;
                }
        }
        // m_integrityColors needs at least four entries, one per state 0 to 3.
        this.m_innerImage.color = this.m_integrityColors[this.m_iState];
        this.m_glowImage.color = this.m_integrityColors[this.m_iState];
        this.m_glowImage.enabled = glowing;
        if (glowing)
        {
            // Sine is remapped from -1..1 to alpha 0..1; at 12 radians per second the red glow
            // repeats about every 0.52 s (2π/12), yellow about every 2.09 s.
            float alpha = (UnityEngine.Mathf.Sin((RealTime.time * glowRate)) * 0.5f) + 0.5f;
            Color color = this.m_glowImage.color;
            color.a = alpha;
            this.m_glowImage.color = color;
        }
    }

    public void RepairKnight()
    {
        // The explicit cast throws if the dialog registered under this name is of another type.
        UIDialog_RepairKnight listedDialog = (UIDialog_RepairKnight)PTUIDialogManager.GetListedDialog("UIDialog_RepairKnight");
        PTUIDialogManager.QueueDialog(listedDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);
    }
}
