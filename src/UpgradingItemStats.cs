/*
 * One stats panel of the upgrade area, shown as the existing item, the proposed future item, or
 * the obscured past item. Each mode makes the object active and resets particles and tweens before
 * filling the title, gear score, dots and requirement. The two show modes then resize the
 * RectTransform's height to fit the stats text. TriggerUpgradedEffects turns the particles on and
 * starts the glow and scale pulses once an upgrade completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradingItemStats : MonoBehaviour
{
    /// <summary>
    /// Height is the stats text height plus 105, floored at 250. For example, text 300 high gives
    /// 405, and text 100 high gives 205, which is raised to 250.
    /// </summary>
    private const float c_minHeight = 250.0f;
    private const float c_heightOffsetFromText = 105.0f;

    [SerializeField]
    private PTTextMeshPro m_titleText;

    [SerializeField]
    private PTTextMeshPro m_gearScoreText;

    [SerializeField]
    private ItemUpgradeDots m_upgradeDots;

    [SerializeField]
    private PTTextMeshPro m_statsText;

    [SerializeField]
    private GameObject m_questionMark;

    [SerializeField]
    private PTTextMeshPro m_missionReqText;

    [SerializeField]
    private GameObject m_obscuringElement;

    [SerializeField]
    private ParticleSystem[] m_upgradedParticleHits;

    [SerializeField]
    private ParticleSystem[] m_upgradedParticleSparkles;

    [SerializeField]
    private PTTweenerExtended m_glowTweener;

    [SerializeField]
    private PTTweenerExtended m_scaleTweener;

    [SerializeField]
    private string m_currentItemTitleID = "STR_UPGRADE_CURRENT_STATS_UC";

    [SerializeField]
    private string m_futureItemTitleID = "STR_UPGRADE_UPGRADED_STATS_UC";

    public void Hide()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
	
    public void ShowAsExistingItem(InventoryItem item)
    {
        ShowGameObject();

        TurnOffAllParticles();
        ResetGlowTween();
        ResetScaleTween();

        m_titleText.text = GameText.Get(m_currentItemTitleID);
        m_gearScoreText.text = GetGearscoreText(item.CalcGearScore());
        // Dots: one per possible upgrade, with those already taken lit and none glowing.
        m_upgradeDots.SetUp(item.GetMaxNumUpgrades(), item.GetNumUpgrades());
        m_statsText.gameObject.SetActive(true);
        m_statsText.text = GetStatsText(item);
        m_questionMark.SetActive(false);
        m_missionReqText.gameObject.SetActive(false);
        m_obscuringElement.gameObject.SetActive(false);

        HORRIBLE_ResizeTransformBasedOnText();
    }

    /// <summary>
    /// The stats text is hidden behind a question mark, and the gear score and dots show the
    /// proposed values. The requirement line appears only when showRequirement is true.
    /// </summary>
    public void ShowAsFutureItem(int proposedGearScore, int proposedFinalUpgradeDots, InventoryItem item, bool showRequirement, int requiredGearScore = 0, bool showWarningColorOnReq = false)
    {
        ShowGameObject();

        TurnOffAllParticles();
        StartGlowPulse();
        ResetScaleTween();

        m_titleText.text = GameText.Get(m_futureItemTitleID);
        m_gearScoreText.text = GetGearscoreText(proposedGearScore);
        // Example: max 5, current 2 and proposed 4 light 4 dots and make the last 2 glow.
        m_upgradeDots.SetUp(item.GetMaxNumUpgrades(), proposedFinalUpgradeDots, proposedFinalUpgradeDots - item.GetNumUpgrades());
        m_statsText.gameObject.SetActive(false);
        m_questionMark.SetActive(true);
        m_missionReqText.gameObject.SetActive(showRequirement);
        m_obscuringElement.gameObject.SetActive(false);

        if (showRequirement)
        {
            m_missionReqText.text = GetRequirementsText(requiredGearScore);
            // The warning colour marks a requirement the item cannot meet by upgrading; otherwise
            // the text is white.
            m_missionReqText.color = showWarningColorOnReq ? InventoryItem.GetWarningColor() : UnityEngine.Color.white;
        }

        HORRIBLE_ResizeTransformBasedOnText();
    }

    /// <summary>
    /// Keeps the previous gear score, dots and stats, clears the title, and lays the obscuring
    /// element over them. It does not resize.
    /// </summary>
    public void DemoteToPastItem()
    {
        ShowGameObject();
        TurnOffAllParticles();
        ResetGlowTween();
        ResetScaleTween();
        m_titleText.text = string.Empty;
        m_obscuringElement.gameObject.SetActive(true);
    }

    public void TriggerUpgradedEffects()
    {
        TurnOnAllParticles();
        StartGlowPulse();
        StartScalePulse();
    }

    private void ShowGameObject()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Turns the effects on or off by activating or deactivating the particle GameObjects.
    /// </summary>
    private void TurnOnOrOffAllParticles(bool turnOn)
    {
        for (int i=0; i<m_upgradedParticleHits.Length; ++i) 
        {
            m_upgradedParticleHits[i].gameObject.SetActive(turnOn);
        }
        for (int i=0; i<m_upgradedParticleSparkles.Length; ++i) 
        {
            m_upgradedParticleSparkles[i].gameObject.SetActive(turnOn);
        }
    }

    private void TurnOnAllParticles()
    {
        TurnOnOrOffAllParticles(true);
    }

    private void TurnOffAllParticles()
    {
        TurnOnOrOffAllParticles(false);
    }

    private void StartGlowPulse()
    {
        m_glowTweener.enabled = true;
        m_glowTweener.Play(true);
    }

    /// <summary>
    /// Disabling and resetting returns the glow to its start, so a panel reused for another mode
    /// starts without a leftover pulse.
    /// </summary>
    private void ResetGlowTween()
    {
        m_glowTweener.enabled = false;
        m_glowTweener.Reset();
    }

    private void StartScalePulse()
    {
        m_scaleTweener.enabled = true;
        m_scaleTweener.Play(true);
    }

    private void ResetScaleTween()
    {
        m_scaleTweener.enabled = false;
        m_scaleTweener.Reset();
    }

    private void HORRIBLE_ResizeToMinimum()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 userSize = rectTransform.sizeDelta;

        userSize.y = c_minHeight;
        rectTransform.sizeDelta = userSize;
    }

    private void HORRIBLE_ResizeTransformBasedOnText()
    {
        // Forces the text mesh to rebuild, so the bounds read below match the text just assigned.
        m_statsText.ForceMeshUpdate();

        RectTransform rectTransform = GetComponent<RectTransform>();
        Vector2 userSize = rectTransform.sizeDelta;

        userSize.y = m_statsText.bounds.size.y + c_heightOffsetFromText;
        userSize.y = Mathf.Max(userSize.y, c_minHeight);
        rectTransform.sizeDelta = userSize;
    }

    private string GetGearscoreText(int score)
    {
        return GameText.GetGearScoreString(score);
    }

    private string GetStatsText(InventoryItem item)
    {
        return item.GetItemStatsText();
    }

    private string GetRequirementsText(int requiredGearScore)
    {
        return GameText.Get("STR_REQUIRES_GS") + " " + GameText.GetGearScoreString(requiredGearScore);
    }
}
