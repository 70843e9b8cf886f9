/*
 * Full-screen dialog background for in-game UI. It shows a blurred image taken from the main
 * camera, and turns that camera off while the background is fully opaque. EnableEffect switches
 * the blur on or off and takes its texture. Update then enables the camera only while the fade
 * amount is below 1.
 */
using UnityEngine;

public class InGameUIBackground : PTUIDialogBoxBackground
{
    public static InGameUIBackground s_Instance = null;
    public InGameUIBackground() : base() { s_Instance = this; }

    public static InGameUIBackground GetInstance()
    {

        return s_Instance;
    }
    #region UI Standard Overrides

    /// <summary>
    /// After any countdown from ShowImmediately has finished, a fade of 1 turns the camera off and
    /// any lower value turns it back on.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (m_delayDisablingMainCamera <= 0)
        {
            Camera cam = Global.GetMainCamera();
            bool isVisible = (m_fFadeAmount < 1);
            if (cam.enabled != isVisible)
            {
                cam.enabled = isVisible;
            }
        }
        else
        {
            m_delayDisablingMainCamera--;
        }
    }

    protected override void EnableEffect(bool enable)
    {
        ScreenBlur2 blur = Global.GetMainCamera().GetComponentInChildren<ScreenBlur2>();

        if (enable)
        {
            blur.EnableProcessing(true, true);
            m_image.texture = blur.GetTexture();
        }
        else
        {
            blur.EnableProcessing(false, false);
        }
    }

    public void ShowImmediately()
    {
        // Fade is forced to 1 right after, so this counter keeps the camera rendering for two more
        // Update calls before it is switched off.
        m_delayDisablingMainCamera = 2;
        FadeIn();
        m_fFadeAmount = 1;
    }

    #endregion
    #region Members

    protected int m_delayDisablingMainCamera;

    #endregion
}
