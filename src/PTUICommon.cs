/*
 * Turns off the standalone input module on startup and keeps the event system's drag threshold
 * tuned every frame: a pencil switch sets it to 25 or 8 pixels, and a change in the reported
 * screen DPI sets it by interpolation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class PTUICommon : MonoBehaviour
{
    const int PIXEL_THRESHOLD_NORMAL = 8;
    const int PIXEL_THRESHOLD_HIGHDPI = 35;
    const int PIXEL_THRESHOLD_PENCIL = 25;

    public UnityEngine.Camera m_UIBackgroundCamera;
    public UnityEngine.Camera m_UIMainCamera;
    public UnityEngine.Camera m_UIDialogCamera;
    public UnityEngine.GameObject m_EventSystem;
    public StandaloneInputModule m_PCInput;
    public TouchInputModule m_MobileInput;

    private EventSystem eventSystem;
    private bool pencilMode;
    private float m_dpi;

    public void Awake()
    {
        m_PCInput.allowActivationOnMobileDevice = false;
        m_PCInput.enabled = false;

        eventSystem = m_EventSystem.GetComponent<EventSystem>();
    }

    public void Update()
    {
        if (pencilMode != ForceTouchProcessor.IsPencilInUse)
        {
            pencilMode = ForceTouchProcessor.IsPencilInUse;
            eventSystem.pixelDragThreshold = pencilMode ? PIXEL_THRESHOLD_PENCIL : PIXEL_THRESHOLD_NORMAL;
        }

        float currentDpi = Screen.dpi;

        if (currentDpi > 0.0f && currentDpi != m_dpi)
        {
            // The threshold rises from 8 at 300 dpi to 35 at 600 dpi and above; for example, 450
            // dpi gives a factor of 0.5 and 21.5, truncated to 21. This block runs after the
            // pencil check, so when both change in one frame, the DPI value is the one kept.
            float factor = Mathf.Clamp((currentDpi - 300.0f) / 300.0f, 0.0f, 1.0f);
            float pixels = Mathf.Lerp(PIXEL_THRESHOLD_NORMAL, PIXEL_THRESHOLD_HIGHDPI, factor);
            eventSystem.pixelDragThreshold = (int)pixels;
            m_dpi = currentDpi;
        }
    }
}
