/*
 * Pooled lock-on marker that follows one attackable target on the HUD canvas. OnAllocFromPool
 * caches the HUD and main camera, Init binds the target and restarts the animation, Pulse shows
 * the lock count with a scale pop, and LateUpdate animates and repositions it each frame.
 */
using UnityEngine;

public class HUDLockedTarget : PTPoolable
{
    public Transform ScaleNode;
    public CanvasGroup Group;
    public TMPro.TextMeshProUGUI LockCounter;

    private AttackableObjectReference m_AtkRef;
    private float m_fFade;
    private float m_fPulse;
    private HUD m_HUD;
    private Camera m_Cam;

    public override void OnAllocFromPool()
    {
        m_HUD = Game.GetInstance().GetHUD();
        m_Cam = Game.GetInstance().GetCameraManager().GetMainCamera();
    }

    public override void OnReturnToPool()
    {
    }

    /// <summary>
    /// Hides the lock counter until the first Pulse call.
    /// </summary>
    public void Init(AttackableObjectReference r)
    {
        m_AtkRef = r;
        m_fFade = 0;
        m_fPulse = 0;
        LockCounter.enabled = false;
    }

    public void Release()
    {
        PTPoolManager.ReturnToPool(gameObject);
    }

    public void Pulse(int iNumLocks)
    {
        m_fPulse = 1;
        LockCounter.text = iNumLocks.ToString();
        LockCounter.enabled = true;
    }

    public void LateUpdate()
    {
        // Fade-in and pulse decay both run at 4 per second on real time, so each completes in 0.25
        // s.
        m_fFade = Mathf.Min(1.0f, m_fFade + (RealTime.deltaTime * 4.0f));
        m_fPulse = Mathf.Max(0, m_fPulse - (RealTime.deltaTime * 4.0f));

        // Scale starts at 2 and shrinks to 1 as the fade completes; a pulse adds up to 1 more, so
        // a fresh pulse on a faded-in marker gives 2.
        float fScale = 1.0f + (1.0f - m_fFade) + m_fPulse;
        ScaleNode.localScale = new Vector3(fScale, fScale, fScale);
        Group.alpha = m_fFade;

        // If the target reference is no longer valid the marker keeps its last canvas position.
        if (m_AtkRef.IsValid())
        {
            Vector3 vCentrePos = m_AtkRef.Attackable.GetWorldTargetingCenterPos(0.5f);
            Vector3 vScreenPos = m_Cam.WorldToScreenPoint(vCentrePos);
            Vector2 vCanvasPos = m_HUD.ScreenCoordsToCanvasCoords(new Vector2(vScreenPos.x, vScreenPos.y));
            transform.localPosition = vCanvasPos;
        }
    }
}
