/*
 * Shows the melee timing bar, or an enemy-first-strike banner instead, and plays the result. Init
 * picks the mode and sizes the hit and crit regions; the caller must call SetState every frame
 * while timing is live, because LateUpdate clears the active flag at the end of each frame. Once
 * those calls stop, LateUpdate runs the post-result hold and fade, with the icon pop and miss
 * shake that SetOutcome's state selects. SetOutcome sets the icons, colours, particles and banner
 * text for the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDMeleeTimingIndicator : MonoBehaviour
{
    /// <summary>
    /// Seconds the result stays fully visible before fading; the icon animation uses its first 0.3
    /// s.
    /// </summary>
    private const float k_fHoldTimerDuration = 1.5f;

    public GameObject       m_IndicatorRoot;
    public GameObject       m_BarRoot;
    public GameObject       m_IconRoot;
    public CanvasGroup      m_CanvasGroup;
    public GameObject       m_LeftChevrons;
    public GameObject       m_RightChevrons;

    public GameObject       m_Banner;
    public TMPro.TextMeshProUGUI        m_BannerText;

    public RectTransform    m_HitRegion;
    public RectTransform    m_CritRegion;

    public ParticleSystem[] m_HitParticles;
    public ParticleSystem[] m_CritParticles;

    public Image[]          m_AllChevrons;
    public Image[]          m_RecolourableBarImages;

    public GameObject       m_EnemyFirstStrike;
    public CanvasGroup      m_EnemyFirstStrikeGroup;
    public TMPro.TextMeshProUGUI        m_EnemyFirstStrikeText;

    public Image            m_FailIcon;
    public Image            m_SuccessIcon;

    public Color            m_DefaultColor;
    public Color            m_CritColor;
    public Color            m_MissColor;

    /// <summary>
    /// Half the bar's width in canvas units; region widths and chevron offsets are scaled by it.
    /// </summary>
    public float            m_HalfWidth;

    private bool            m_bActive;
    private bool            m_bCrit;

    private float           m_fNormalizedTime;
    private float           m_fAlpha;
    private EState          m_eState;

    private float           m_fHoldTimer;
    private bool            m_bEnemyFirstStrike;
    /// <summary>
    /// Chooses between per-timing miss text and a single generic miss string.
    /// </summary>
    private bool            m_detailedMeleeBarMissInfoEnabled = true;


    private enum EState
    {
        Active,
        Success,
        Failure
    };

    private void Awake()
    {
        // Hidden until LateUpdate sees a non-zero alpha.
        m_IndicatorRoot.SetActive(false);
    }

    public void Init(bool enemyFirstStrike, float fNormalizedHitWindowSize, float fNormalizedCritWindowSize)
    {
        m_bEnemyFirstStrike = enemyFirstStrike;

        if (m_bEnemyFirstStrike)
        {
            m_BarRoot.SetActive(false);
            m_EnemyFirstStrike.SetActive(true);
            // Needs the player to have a current melee opponent when first strike is shown.
            string EnemyName = GameText.Get(Game.GetInstance().GetPlayer().GetMeleeOpponent().DisplayName);
            m_EnemyFirstStrikeText.text = string.Format(GameText.Get("STR_MELEE_ENEMYFIRSTSTRIKE"), EnemyName);
        }
        else
        {
            m_BarRoot.SetActive(true);
            m_EnemyFirstStrike.SetActive(false);
            Vector2 sz = m_HitRegion.sizeDelta;
            // Normalized window sizes are fractions of the half-width on each side: 0.2 with a
            // half-width of 300 gives a region 120 wide.
            sz.x = fNormalizedHitWindowSize * 2.0f * m_HalfWidth;
            m_HitRegion.sizeDelta = sz;
            sz = m_CritRegion.sizeDelta;
            sz.x = fNormalizedCritWindowSize * 2.0f * m_HalfWidth;
            m_CritRegion.sizeDelta = sz;

            SetBarColour(m_DefaultColor);
            SetChevronColor(Color.white);

            m_Banner.SetActive(false);
            m_SuccessIcon.gameObject.SetActive(false);
            // The fail icon starts visible in white and only turns to the miss colour on a miss.
            m_FailIcon.gameObject.SetActive(true);
            m_FailIcon.color = Color.white;
        }
    }

    private void LateUpdate()
    {
        if (m_bActive)
        {
            // Fully opaque until normalized time passes 0.75, then fades to zero at 1: time 0.9
            // gives alpha 0.4.
            m_fAlpha = Mathf.Clamp((1.0f - m_fNormalizedTime) * 4.0f, 0.0f, 1.0f);

            // Reset scale and position
            m_IconRoot.transform.localScale = Vector3.one;
            m_BarRoot.transform.localPosition = Vector3.zero;
        }
        else
        {
            // The hold counts down first, then alpha fades at 2 per second, so a full fade takes
            // 0.5 s after the 1.5 s hold.
            m_fHoldTimer = Mathf.Max(0, m_fHoldTimer - (Time.deltaTime * 1.0f));
            if (m_fHoldTimer <= 0)
            {
                m_fAlpha = Mathf.Max(0, m_fAlpha - (Time.deltaTime * 2.0f));
            }

            if (!m_bEnemyFirstStrike)
            {
                float scaleFactor = 1.0f;

                // Additional effects whilst in the hold-timer window
                if (m_fHoldTimer > k_fHoldTimerDuration - 0.3f) // Scale animation is only 0.3s in length
                {
                    const float k_fScaleDuration = 0.3f;
                    const float k_fMaxScaleModifier = 0.5f;

                    // Runs 0 to 1 across the first 0.3 s of the hold, so the icon peaks at 1.5
                    // times its size at 0.15 s and is back to 1 at 0.3 s.
                    float normalisedWaveValue = (k_fHoldTimerDuration - m_fHoldTimer) / k_fScaleDuration;
                    float fWave = Mathf.Sin(normalisedWaveValue * 3.1415927f); // Sin goes from -1 -> 1, but we want it to be 0 -> 1
                    scaleFactor = 1.0f + (k_fMaxScaleModifier * fWave);
                    Vector3 newScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
                    m_IconRoot.transform.localScale = newScale;

                    if (m_eState == EState.Failure)
                    {
                        // Shake the icon on a miss (decaying shake NOT based on reality, looks ugly if not decaying)
                        float decayScale = 1.0f - normalisedWaveValue;
                        
                        Vector3 posOffset = Vector3.zero;
                        // Each axis sums two waves, so the bar can move up to 60 horizontally and
                        // 20 vertically, scaled down linearly to nothing by the end of the 0.3 s.
                        posOffset.x = 30f * (Mathf.Sin(normalisedWaveValue * 10f) + Mathf.Cos(normalisedWaveValue * 17f));
                        posOffset.y = 10f * (Mathf.Sin(normalisedWaveValue * 7f) + Mathf.Cos(normalisedWaveValue * 23f));
                        m_BarRoot.transform.localPosition = posOffset * decayScale;
                    }
                }
            }
        }

        // Special case for other player windows
        if (m_bEnemyFirstStrike)
        {
            // First-strike mode only fades its own group; the bar root and chevrons are left as
            // they are.
            m_EnemyFirstStrikeGroup.alpha = m_fAlpha;
        }
        else
        {
            Vector3 chevpos = m_LeftChevrons.transform.localPosition;
            // Chevrons sit at plus and minus normalized time times the half-width, so they reach
            // the centre at time 0 and the bar ends at time 1.
            chevpos.x = -m_fNormalizedTime * m_HalfWidth;
            m_LeftChevrons.transform.localPosition = chevpos;

            chevpos = m_RightChevrons.transform.localPosition;
            chevpos.x = m_fNormalizedTime * m_HalfWidth;
            m_RightChevrons.transform.localPosition = chevpos;

            bool bIsVisible = m_fAlpha > 0.0f;
            // Deactivates the root when fully faded so nothing is drawn.
            m_IndicatorRoot.SetActive(bIsVisible);
            m_CanvasGroup.alpha = m_fAlpha;
        }

        // Cleared every frame so the hold and fade start on the first frame without a SetState
        // call.
        m_bActive = false;
    }

    public void SetState(float fNormalisedTimeOffset)
    {
        // Any call returns to the active state, which also resets the icon scale and bar position
        // that the result animation changed.
        m_eState = EState.Active;
        m_bActive = true;
        m_fNormalizedTime = fNormalisedTimeOffset;
    }

    public void SetOutcome(EMeleeOutcomeType outcome)
    {
        // First-strike mode records the outcome as a failure with no banner or icon changes.
        if (m_bEnemyFirstStrike)
        {
            m_fHoldTimer = k_fHoldTimerDuration;
            m_bCrit = (outcome == EMeleeOutcomeType.Critical);
            m_eState = EState.Failure;
        }
        else
        {
            m_fHoldTimer = k_fHoldTimerDuration;
            m_bCrit = (outcome == EMeleeOutcomeType.Critical);
            if (outcome == EMeleeOutcomeType.Hit || outcome == EMeleeOutcomeType.Critical)
            {
                m_SuccessIcon.gameObject.SetActive(true);
                m_FailIcon.gameObject.SetActive(false);
                m_eState = EState.Success;
                if (outcome == EMeleeOutcomeType.Critical)
                {
                    // Crit!
                    SetBarColour(m_CritColor);

                    for (int i = 0; i < m_CritParticles.Length; i++)
                    {
                        m_CritParticles[i].Play();
                    }

                    m_BannerText.text = GameText.Get("STR_MELEE_CRITICAL");
                }
                else
                {
                    // Hit!
                    for (int i = 0; i < m_HitParticles.Length; i++)
                    {
                        m_HitParticles[i].Play();
                    }

                    m_BannerText.text = GameText.Get("STR_MELEE_HIT");
                }
            }
            else
            {
                // Miss!
                m_SuccessIcon.gameObject.SetActive(false);
                m_FailIcon.gameObject.SetActive(true);
                m_FailIcon.color = m_MissColor;
                if (m_detailedMeleeBarMissInfoEnabled)
                {
                    // The switch has no default, so any other miss outcome keeps whatever banner
                    // text was set before.
                    switch (outcome)
                    {
                        case EMeleeOutcomeType.ExtremelyEarly:
                            m_BannerText.text = GameText.Get("STR_MELEE_MISS_EXTR_EARLY");
                            m_fAlpha = 1; // The enemy attack has probably come out when this is called. In that case then we _do_ need our result to be displayed
                            break;
                        case EMeleeOutcomeType.Early:
                            m_BannerText.text = GameText.Get("STR_MELEE_MISS_EARLY");
                            break;
                        case EMeleeOutcomeType.SlightlyEarly:
                            m_BannerText.text = GameText.Get("STR_MELEE_MISS_SLGHT_EARLY");
                            break;
                        case EMeleeOutcomeType.Late:
                            m_BannerText.text = GameText.Get("STR_MELEE_MISS_LATE");
                            break;
                    }
                }
                else
                {
                    m_BannerText.text = GameText.Get("STR_MELEE_MISS");
                }

                SetBarColour(m_MissColor);
                m_eState = EState.Failure;
            }
            // The banner is shown for hits and misses alike.
            m_Banner.SetActive(true);
        }
    }

    private void SetBarColour(Color col)
    {
        for (int i = 0; i < m_RecolourableBarImages.Length; i++)
        {
            m_RecolourableBarImages[i].color = col;
        }
    }

    private void SetChevronColor(Color col)
    {
        for (int i = 0; i < m_AllChevrons.Length; i++)
        {
            m_AllChevrons[i].color = col;
        }
    }

    public void SetDetailedMeleeDescriptionActive(bool enabled)
    {
        m_detailedMeleeBarMissInfoEnabled = enabled;
    }
}
