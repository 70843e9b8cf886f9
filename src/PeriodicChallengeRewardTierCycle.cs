/*
 * Reward tier variant that shows one reward view at a time and cycles through them on a timer.
 * When a CanvasGroup is present it fades in and out around each switch. SetupRewardView records
 * which views received a reward so the cycle can skip empty ones, then calls Reset, which shows
 * only view 0 and restarts the timer.
 */
using UnityEngine;

public class PeriodicChallengeRewardTierCycle : PeriodicChallengeRewardTier
{
    [SerializeField] private float m_fTimeBeforeSwitchToNextElement = 2.5f;
    [SerializeField] private float m_fadeTime = 0.25f;
    
    private float m_fTimerSwitchElement;
    private int m_indexSwitchElement;
    private bool[] m_hasReward;
    private CanvasGroup m_canvasGroup;
    /// <summary>
    /// Set in Awake only when a CanvasGroup sits on the same object; without one the views switch
    /// with no fade.
    /// </summary>
    bool m_doFading = false;

    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_doFading = m_canvasGroup != null;
    }

    void Update() 
    {
        m_fTimerSwitchElement += Time.deltaTime;

        if (m_doFading)
        {
            float half_total_time = 0.5f * m_fTimeBeforeSwitchToNextElement;
            // Alpha rises over m_fadeTime after a switch and falls over m_fadeTime before the
            // next; with 2.5 and 0.25, alpha is 0.4 at 0.1 s, 1 from 0.25 s to 2.25 s, and 0.4
            // again at 2.4 s.
            float fade_light = Mathf.Min(half_total_time - Mathf.Abs(m_fTimerSwitchElement - half_total_time), m_fadeTime) / m_fadeTime;
            m_canvasGroup.alpha = fade_light;
        }

        if (m_fTimerSwitchElement > m_fTimeBeforeSwitchToNextElement)
        {
            m_rewardViews[m_indexSwitchElement].gameObject.SetActive(false);
            // Bounds the search to one lap: after as many steps as there are views the index is
            // back at its start, which is then shown even without a reward; with no flags array it
            // moves one step.
            int remaining = m_rewardViews.Length;
            do
            {
                m_indexSwitchElement++;
                // Wraps back to the first view. Views hidden because they had no reward are
                // skipped when the cycle reaches them.
                if (m_indexSwitchElement >= m_rewardViews.Length)
                {
                    m_indexSwitchElement = 0;
                }
            } while (m_hasReward != null && !m_hasReward[m_indexSwitchElement] && --remaining > 0);
            m_rewardViews[m_indexSwitchElement].gameObject.SetActive(true);

            m_fTimerSwitchElement = 0.0f;
        }
    }

    public override void SetupRewardView(int index, RewardInstance rid, uint? itemGenSeed)
    {
        base.SetupRewardView(index, rid, itemGenSeed);

        // Created all false when missing or when the view count changed, so views not yet set up
        // count as empty.
        if (m_hasReward == null || m_hasReward.Length != m_rewardViews.Length)
            m_hasReward = new bool[m_rewardViews.Length];
        // Indices past the view array are ignored, as in the base class.
        if (index < m_rewardViews.Length)
            m_hasReward[index] = m_rewardViews[index].gameObject.activeSelf;

        // Runs after every single view setup, so each call sends the cycle back to view 0.
        Reset();
    }

    public void Reset()
    {
        foreach (UIRewardView view in m_rewardViews)
            view.gameObject.SetActive(false);
        
        // View 0 is shown even when it holds no reward, and this needs at least one view.
        m_rewardViews[0].gameObject.SetActive(true);

        m_fTimerSwitchElement = 0;
        m_indexSwitchElement = 0;    
    }
}
