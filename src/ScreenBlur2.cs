using UnityEngine;

public class ScreenBlur2 : MonoBehaviour
{
    public enum EBlurLayer
    {
        UI,
        Game
    };

    public EBlurLayer m_layer;

    private bool m_doProcess;
    private bool m_oneShot;

    /// <summary>
    /// The script starts disabled so OnRenderImage does nothing until EnableProcessing is called.
    /// </summary>
    void Awake()
    {
        // Don't process yet.
        enabled = false;
        m_doProcess = false;
    }

    public void EnableProcessing(bool process, bool oneshot = false)
    {
        // Enable or disable the script and the blur effect, enable blur only if process == true.
        enabled = process;
        m_doProcess = process;
        m_oneShot = oneshot;
        Global.GetBlurEffect(m_layer).Enable(process);
    }

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (m_doProcess)
        {
            // Here we process the image with the blur effect.
            Global.GetBlurEffect(m_layer).Process(src, dest);

            // A one-shot blur processes a single frame and then disables itself, so GetTexture
            // returns null from then on.
            if (m_oneShot)
            {
                m_doProcess = false;
                enabled = false;
            }
        }
    }

    public Texture GetTexture()
    {
        if (m_doProcess)
        {
            // Here we get the output texture from the blur effect.
            return Global.GetBlurEffect(m_layer).GetOutputTexture();
        }
        return null;
    }
}
