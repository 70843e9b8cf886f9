/*
 * A pooled HUD marker warns of an attack aimed at the player from a world position, runs a
 * countdown animation and settles whether the attack was blocked or missed. OnThreatStart arms a
 * timed threat and OnMeleeIndicatorStart arms a melee one that waits until OnForceMelee. Each
 * frame Update runs m_fTimer down to zero and then a short hold window, and UpdateInternal turns
 * the timer, fade and blocked state into ring, chevron and alpha visuals. ThreatBlocked or
 * OnThreatEliminated settle the threat, after which the marker fades and Update returns it to the
 * pool. LateUpdate places the marker on the canvas at the projected world position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUDThreatIndicator : PTPoolable
{
    private HUD m_HUD;
	private Camera m_Cam;
	private Vector3 m_vWorldPos = Vector3.zero;
	private CanvasGroup m_CanvasGroup;
	/// <summary>
	/// Normalised countdown from 1 to 0. At 0 the attack is due, ShouldMeleeNow turns true, the
	/// hold window starts draining and the fire pulse plays.
	/// </summary>
	private float m_fTimer = 0;
	/// <summary>
	/// Seconds after the countdown during which the threat still counts as live. It is set by
	/// OnThreatEnded and drained only once m_fTimer is 0.
	/// </summary>
	private float m_fHoldTimer = 0;
	/// <summary>
	/// Visibility from 0 to 1, used as the CanvasGroup alpha. The object stays active while it is
	/// above 0.
	/// </summary>
	private float m_fFade = 0;
	/// <summary>
	/// Countdown speed per second, set to 1 / duration, so a 2-second threat uses 0.5.
	/// </summary>
	private float m_fRate = 1;
	private const float k_fRingScale = 1.1f;
	private const float k_fRingShadowScale = 1.2f;
	private bool m_bThreatActive;
	private bool m_bBlocked;
	private bool m_bMissed;
	/// <summary>
	/// Set when the threat is eliminated while still visible, so Update returns the object to the
	/// pool once m_fFade reaches 0.
	/// </summary>
	private bool m_bCanDespawn;
	/// <summary>
	/// While true, Update does not run m_fTimer down, so a melee indicator holds at 1 until
	/// OnForceMelee.
	/// </summary>
	private bool m_bMeleeHold;
	/// <summary>
	/// Falls from 1 at 6 per second once the countdown ends. The chevron scale 0.7 + sin(t·π)·0.4
	/// goes 0.7 → 1.1 at t = 0.5 → 0.7.
	/// </summary>
	private float m_fFirePulseTimer = 1;
	private float m_fMeleeTimer = 0;
	/// <summary>
	/// A value of 0 marks a melee indicator. A nonzero value is matched by
	/// OnAttackReachedPlayerShield and passed to the shield on a block.
	/// </summary>
	private int m_iNPCAttackID = 0;
	private MeleeEnemy m_MeleeEnemy;
	private AttackableObject m_Attackable;
	[SerializeField] public bool m_IsMelee = false;
	[SerializeField] public Image m_Ring;
	[SerializeField] public Image m_RingShadow;
	[SerializeField] public Image m_RingPulse;
	[SerializeField] public Image m_IconPulse;
	[SerializeField] public Image m_Icon;
	[SerializeField] public GameObject m_IconParent;
	[SerializeField] public Image[] m_aChevrons;
	[SerializeField] public RectTransform[] m_aChevronRotations;
	[SerializeField] public Color m_Color;
	[SerializeField] public Color m_GreyedColor;
	[SerializeField] public float m_IconAlpha;

	/// <summary>
	/// Hold window in seconds, applied only to threats with a nonzero attack ID.
	/// </summary>
	private float k_fHoldTime = 0.5f;

    /// <summary>
    /// Holds every indicator between OnAllocFromPool and OnReturnToPool.
    /// </summary>
    private static List<HUDThreatIndicator> s_ActiveInstances = new List<HUDThreatIndicator>();
    /// <summary>
    /// Closes the hold window of each indicator carrying this ID, and more than one can match. Once
    /// such an indicator's countdown is done, it stops counting as live.
    /// </summary>
    public static void OnAttackReachedPlayerShield (int iNPCAttackID)
    {
        for (int i = 0; i < s_ActiveInstances.Count; ++i)
        {
            if (s_ActiveInstances[i].m_iNPCAttackID == iNPCAttackID)
            {
                s_ActiveInstances[i].m_fHoldTimer = 0.0f;
            }
        }
    }

    /// <summary>
    /// Caches the HUD, camera and CanvasGroup on each allocation. LateUpdate and UpdateInternal
    /// dereference these, so this must run before the first frame.
    /// </summary>
    public override void OnAllocFromPool()
    {
        m_HUD = Game.GetInstance().GetHUD();
        m_Cam = Game.GetInstance().GetCameraManager().GetMainCamera();
        m_CanvasGroup = GetComponent<CanvasGroup>();

        s_ActiveInstances.Add(this);
    }
    public override void OnReturnToPool()
    {
        m_HUD = null;
        m_Cam = null;
        s_ActiveInstances.Remove(this);
    }

    /// <summary>
    /// Restarts the countdown at 1 with its speed taken from fDuration. UpdateInternal runs before
    /// SetActive so that the first visible frame already shows fresh visuals. The warning sound
    /// plays only if the player reference is valid.
    /// </summary>
    public void OnThreatStart(int iNPCAttackID, float fDuration = 1.0f)
    {
        m_bThreatActive = true;
        m_fTimer = 1.0f;
        m_fMeleeTimer = 0.0f;
        m_bMeleeHold = false;
        m_fRate = 1.0f / fDuration;
        m_MeleeEnemy = null;
        m_Attackable = null;
        m_iNPCAttackID = iNPCAttackID;
        m_bBlocked = false;
        m_bMissed = false;
        m_fFirePulseTimer = 1.0f;
        UpdateInternal();
        gameObject.SetActive(true);

        if (Game.GetInstance().GetPlayer().Ref.IsValid())
        {
            PTAudio.GetInstance().Play("Player_DmgImminent", Game.GetInstance().GetPlayer().Ref.Attackable.transform.position, false);
        }
    }
	/// <summary>
	/// The rate is 1, but m_bMeleeHold freezes the timer at 1. The ID of 0 means OnThreatEnded
	/// gives no hold window, and a block calls BeginMelee rather than the shield.
	/// </summary>
	public void OnMeleeIndicatorStart(AttackableObject atk, MeleeEnemy me)
	{
		m_bThreatActive = true;
		m_fMeleeTimer = 1.0f;
		m_fTimer = 1.0f;
		m_fMeleeTimer = 1.0f;
		m_bMeleeHold = true;
		m_fRate = 1.0f;
		m_MeleeEnemy = me;
		m_Attackable = atk;
		m_iNPCAttackID = 0;
		m_bBlocked = false;
		m_bMissed = false;
		m_fFirePulseTimer = 1.0f;
		UpdateInternal();
		gameObject.SetActive(true);
	}
    /// <summary>
    /// A ranged threat keeps a 0.5 s hold window after it ends; a melee one (ID 0) gets none.
    /// </summary>
    public void OnThreatEnded()
    {
        m_bThreatActive = false;

        if (m_iNPCAttackID == 0)
        {
            m_fHoldTimer = 0.0f;
        }
        else
        {
            m_fHoldTimer = k_fHoldTime;
        }
    }
    /// <summary>
    /// If the threat is still unsettled, a running countdown counts as blocked, and a finished
    /// countdown with an open hold window counts as missed. Otherwise the threat is only switched
    /// off.
    /// </summary>
    public void OnThreatEliminated()
    {
        if (!m_bBlocked && !m_bMissed)
        {
            if (m_fTimer > 0.0f)
            {
                m_bBlocked = true;
                m_fTimer = 0.0f;
            }
            else if (m_fHoldTimer > 0.0f)
            {
                m_bMissed = true;
            }
            m_fHoldTimer = 0.0f;
            m_bThreatActive = false;
        }

        // Instant deactivate is potentially bad while the player is still
        // interacting with the indicator. So, ONLY return it to the pool now if
        // it's inactive; otherwise it despawns once it has faded out.
        m_bCanDespawn = true;
        if (gameObject.activeInHierarchy == false)
        {
            m_bCanDespawn = false;
            PTPoolManager.ReturnToPool(gameObject);
        }
    }
	public void OnForceMelee()
	{
		m_bMeleeHold = false;
	}
	/// <summary>
	/// True once the countdown has reached zero.
	/// </summary>
	public bool ShouldMeleeNow()
	{
		return (m_fTimer <= 0.0f);
	}
	/// <summary>
	/// This only acts while the threat is unsettled and either active or in its hold window. With
	/// m_IsMelee set, it blocks once m_fFade exceeds 0.2. Otherwise it blocks while m_fMeleeTimer
	/// is under 0.8, which is true at once for OnThreatStart threats because they start at 0, and
	/// never while the shield is on cooldown. A block settles the threat, then either blocks the ID
	/// on the shield or starts the player's melee.
	/// </summary>
	public bool ThreatBlocked()
	{
		if (!m_bBlocked && (m_bThreatActive || m_fHoldTimer > 0.0f))
		{
			bool bBlock = (m_fFade > 0.2f);
			
			if (!m_IsMelee)
			{
				bBlock = (m_fMeleeTimer < 0.8f);
				if (Game.GetInstance().GetPlayer().GetShield().IsOnCooldown())
				{
					bBlock = false;
				}
			}

			if (bBlock)
			{
				m_bBlocked = true;
				m_fHoldTimer = 0.0f;
				m_fTimer = 0.0f;
				m_bThreatActive = false;
				if (m_iNPCAttackID > 0)
				{
					Game.GetInstance().GetPlayer().GetShield().BlockNPCAttackID(m_iNPCAttackID);
				}
				else
				{
					Game.GetInstance().GetPlayer().BeginMelee(m_Attackable, m_MeleeEnemy, false);
				}
				return true;
			}
		}
		return false;
	}
    /// <summary>
    /// Lets an outside driver overwrite the countdown value and the tracked world position each
    /// frame.
    /// </summary>
    public void UpdateState(Vector3 vWorldPos, float fNormalizedTimer)
    {
        m_fTimer = fNormalizedTimer;
        m_vWorldPos = vWorldPos;
    }

    void Update()
    {
        m_fMeleeTimer = Mathf.Max(0.0f, m_fMeleeTimer - Time.deltaTime * 1.0f);
        if (!m_bMeleeHold)
        {
            m_fTimer = Mathf.Max(0.0f, m_fTimer - Time.deltaTime * m_fRate);
        }

        // The hold window drains only after the countdown ends. It can go below 0, which counts as
        // expired.
        if (m_fTimer <= 0.0f)
        {
            m_fHoldTimer -= Time.deltaTime;
        }
        UpdateInternal();

        // The object stays active while it is fading, counting down or still flagged active.
        bool shouldBeVisible = m_fFade > 0.0f || m_fTimer > 0.0f || m_bThreatActive;
        if (gameObject.activeSelf != shouldBeVisible)
        {
            gameObject.SetActive(shouldBeVisible);
        }
        if (m_bCanDespawn && m_fFade <= 0.0f)
        {
            m_bCanDespawn = false;
            PTPoolManager.ReturnToPool(gameObject);
        }


        // Unscaled time keeps the pulse running while the time scale is 0. Subtracting 1 keeps the
        // curve input within 0 to 1, so 1.02 becomes 0.02.
        if (m_pulsing == true)
        {
            m_currentPulseTimer += Time.unscaledDeltaTime;

            if (m_currentPulseTimer > 1f)
            {
                m_currentPulseTimer--;
            }

            transform.localScale = Vector3.one * m_PulseCurve.Evaluate(m_currentPulseTimer);
        }
    }

    void LateUpdate()
    {
        // A point behind the camera (z ≤ 0) projects mirrored, so it is moved to y 5000 instead.
        Vector3 vPos = m_Cam.WorldToScreenPoint(m_vWorldPos);
        Vector2 vCanvasCoords = m_HUD.ScreenCoordsToCanvasCoords(new Vector2(vPos.x, vPos.y));
        if (vPos.z <= 0.0f)
        {
            vCanvasCoords.y = 5000;
        }
        transform.localPosition = vCanvasCoords;
    }

    /// <summary>
    /// The fade has three modes: it rises while the threat is live, falls at 1.75 per second once
    /// blocked, and falls at 3 per second otherwise.
    /// </summary>
    private void UpdateInternal()
    {
        bool bThreatActive = false;
        if (!m_bBlocked && (m_bThreatActive || m_fHoldTimer > 0.0f))
        {
            bThreatActive = true;
            if (!m_IsMelee)
            {
                // For a ranged threat the fade follows the countdown: (1 − t)·4, so it is full by
                // t = 0.75, and t = 0.9 gives 0.4.
                m_fFade = Mathf.Clamp((1.0f - m_fTimer) * 4.0f, 0.0f, 1.0f);
            }
            else
            {
                m_fFade = Mathf.Clamp(m_fFade + Time.deltaTime * 4.0f, 0.0f, 1.0f);
            }
        }
        else if (m_bBlocked)
        {
            m_fFade = Mathf.Max(0.0f, m_fFade - Time.deltaTime * 1.75f);
        }
        else
        {
            m_fFade = Mathf.Max(0.0f, m_fFade - Time.deltaTime * 3.0f);
        }

        if (m_fTimer <= 0.0f)
        {
            m_fFirePulseTimer = Mathf.Max(0.0f, m_fFirePulseTimer - Time.deltaTime * 6.0f);
        }
        bool bOnCooldown = Game.GetInstance().GetPlayer().GetShield().IsOnCooldown();
        if (!m_IsMelee)
        {
            // When the shield goes on cooldown, unblocked ranged threats are cancelled along with
            // their hold window.
            if (bOnCooldown && !m_bBlocked)
            {
                m_bThreatActive = false;
                m_fHoldTimer = 0.0f;

            }
        }

        float fT = Mathf.Clamp(m_fTimer, 0.0f, 1.0f);
        float fScale = 1.0f;
        float fRingScale = fScale;
        float fIconScale = 1.0f;
        if (!bThreatActive)
        {
            if (m_bBlocked)
            {
                if (m_fFade <= 0.0f)
                {
                    m_fFade = 0.0f;
                    fRingScale = fScale;
                }
                else
                {
                    // On a block the ring grows as the fade drops, so a fade of 0.6 gives a scale
                    // of 1 + 0.4·2.5 = 2.0. The icon scale 1 + sin(fade·π) peaks at 2 when the
                    // fade is 0.5.
                    fRingScale = fScale + (1.0f - m_fFade) * 2.5f;
                }
                fIconScale = 1.0f + Mathf.Sin(m_fFade * Mathf.PI) * 1.0f;
            }
            else
            {
                // Exiting the screen area or if its just disappeared.
                fRingScale = m_fFade * fScale;
            }
        }


        // The pulse makes three cycles over the countdown. The −π/2 phase makes the alpha 0 at fT
        // = 0 and at fT = 1, and 1 at fT = 1/6.
        float fFreq = (2.0f * Mathf.PI) * 3.0f;
        float fPulseSin = Mathf.Sin(fT * fFreq - (Mathf.PI / 2.0f)) * 0.5f + 0.5f;

        Color colRingPulse = m_RingPulse.color;
        colRingPulse.a = fPulseSin;
        m_RingPulse.color = colRingPulse;
        m_IconPulse.color = colRingPulse;
        m_Ring.rectTransform.localScale = (k_fRingScale * fRingScale) * Vector3.one;
        m_RingShadow.rectTransform.localScale = (k_fRingShadowScale * fRingScale) * Vector3.one;
        m_IconParent.transform.localScale = new Vector3(fIconScale, fIconScale, 1.0f);

        // The alpha equals the fade outside melee mode and 0 inside it.
        bool bInCleverMeleeMode = !Game.GetInstance().IsInMeleeMode();
        m_CanvasGroup.alpha = bInCleverMeleeMode ? m_fFade : 0.0f;
        Color colRing = m_Ring.color;
        colRing.a = 1.0f;
        float fFirePulse = (0.7f + Mathf.Sin(m_fFirePulseTimer * Mathf.PI) * 0.4f);

        // The alpha is min(1, 4 − 4·fT): it stays at 1 up to fT = 0.75 and is 0.4 at fT = 0.9.
        colRing.a *= Mathf.Min(1.0f, Mathf.Lerp(4.0f, 0.0f, fT));
        for (int i = 0; i < m_aChevrons.Length; ++i)
        {
            m_aChevrons[i].enabled = !m_bBlocked;
            m_aChevrons[i].color = colRing;
            m_aChevrons[i].rectTransform.localScale = new Vector3(
                fFirePulse,
                fFirePulse,
                1.0f);
        }
        // The two mirrored chevron pairs open up to 60° apart at the start of the countdown and
        // close to 0° at its end. This needs at least four rotation entries.
        float fRotSpeed = 60.0f;
        float fRot = fT * fRotSpeed;
        m_aChevronRotations[0].localRotation = Quaternion.Euler(0, 0, 180.0f + fRot);
        m_aChevronRotations[1].localRotation = Quaternion.Euler(0, 0, 180.0f - fRot);
        m_aChevronRotations[2].localRotation = Quaternion.Euler(0, 0, 0.0f + fRot);
        m_aChevronRotations[3].localRotation = Quaternion.Euler(0, 0, 0.0f - fRot);
    }
    public float GetTimerValue()
    {
        return m_fTimer;
    }
    public Vector3 GetScreenPos()
    {
        return m_Cam.WorldToScreenPoint(m_vWorldPos);
    }

    public void TogglePulsing (bool enabled)
    {
        m_pulsing = enabled;
        m_currentPulseTimer = 0.0f;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Returns the NPC attack ID, which is 0 for melee indicators.
    /// </summary>
    public int GetAttackableObjectUID()
    {
        return m_iNPCAttackID;
    }

    public bool IsStillBlockable()
    {
        return (!m_bBlocked) && (!m_bMissed);
    }

    /// <summary>
    /// Sampled over 0 to 1 by Update while pulsing is enabled.
    /// </summary>
    public AnimationCurve m_PulseCurve;
    private bool m_pulsing = false;
    private float m_currentPulseTimer;
}
