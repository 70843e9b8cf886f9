/*
 * Shows one crafting pipeline's status on a button: locked, available, in progress or completed.
 * Refresh reads this pipeline's entry in the crafting data, picks a state, turns each text and
 * icon on or off, and sets whether the button can be pressed. While the state is InProgress,
 * Update redraws the countdown every frame. When the pipeline finishes, it asks the parent area to
 * refresh, which calls Refresh on the first four buttons again and moves this one to Completed.
 * Presses are forwarded to the parent selection area.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting_PipelineButton : MonoBehaviour
{
    /// <summary>
    /// Records which branch Refresh took; Update only does per-frame work for InProgress.
    /// </summary>
    private enum State
    {
        Locked,
        Available,
        InProgress,
        Completed
    }

    [SerializeField] private Crafting_PipelineSelectionArea m_parentArea;

    [SerializeField] private PTTextMeshPro m_availableText;
    [SerializeField] private PTTextMeshPro m_lockedText;
    [SerializeField] private PTTextMeshPro m_inProgressText;

    [SerializeField] private Image m_itemIconBG;
    [SerializeField] private Image m_itemIcon;
    [SerializeField] private PTTextMeshPro m_timeRemainingText;

    [SerializeField] private PTTextMeshPro m_completedText;

    [SerializeField] private GameObject m_selected;

    /// <summary>
    /// Indexes this button's pipeline in the crafting data and, when it is the first locked one,
    /// the PUC price table.
    /// </summary>
    [SerializeField] private int m_pipelineIndex;

    /// <summary>
    /// Defaults to Locked (the first enum value), so Update does nothing until Refresh has run.
    /// </summary>
    private State m_state;


    public void Refresh(bool selected)
    {
        m_selected.SetActive(selected);

        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        InventoryItem pipelineItem = craftingData.GetPipelineItem(m_pipelineIndex);

        // The flags are collected first and applied together at the end, so every child object is
        // switched explicitly on or off.
        bool showAvailableText = false;

        bool showLockedText = false;

        bool showCompletedText = false;

        bool showInProgressText = false;

        bool interactable = true;

        // A null item means nothing is being crafted here, so the unlocked flag decides between
        // available and locked.
        if (pipelineItem == null)
        {
            if (craftingData.IsPipelineUnlocked(m_pipelineIndex))
            {
                showAvailableText = true;
                m_state = State.Available;
            }
            else
            {
                showLockedText = true;
                m_state = State.Locked;

                // Only the first locked pipeline shows a price and can be pressed. For example,
                // with 0 and 1 unlocked, pipeline 2 shows the price PUC[2], and pipeline 3 shows
                // the plain locked text and is disabled.
                int firstLocked = craftingData.GetFirstLockedPipeline();
                if (m_pipelineIndex == firstLocked)
                {
                    int price = CoreValues.Get().PUC[m_pipelineIndex];
                    m_lockedText.text = string.Format(GameText.Get("STR_PIPELINE_AVAILABLE_FOR_X"), price);

                    // The purchase stays disabled until the crafting tutorial is complete.
                    interactable = WargearTutorialsChecker.IsCraftingTutorialComplete();
                }
                else
                {
                    m_lockedText.text = GameText.Get("STR_FORGE_LOCKED");
                    interactable = false;
                }
            }
        }
        else if (craftingData.GetPipelineCompleted(m_pipelineIndex))
        {
            // An item is present and its crafting has finished.
            showCompletedText = true;
            m_state = State.Completed;
        }
        else
        {
            showInProgressText = true;
	        m_state = State.InProgress;

            // The icons are set only here, because Update refreshes just the time text.
            ItemSubType itemSubType = pipelineItem.GetSubType();
            m_itemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(itemSubType, true);
            m_itemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(itemSubType, false);

            // This is called at once so the countdown is filled in before the first Update.
            UpdateInProgressState();
        }

        m_availableText.gameObject.SetActive(showAvailableText);
        m_lockedText.gameObject.SetActive(showLockedText);
        m_inProgressText.gameObject.SetActive(showInProgressText);
        m_timeRemainingText.gameObject.SetActive(showInProgressText);
        m_itemIconBG.gameObject.SetActive(showInProgressText);
        m_itemIcon.gameObject.SetActive(showInProgressText);
        m_completedText.gameObject.SetActive(showCompletedText);

        // Requires a PTUIScreenButton on the same GameObject.
        GetComponent<PTUIScreenButton>().SetInteractable(interactable);
    }


    private void Update()
    {
        if (m_state == State.InProgress)
        {
            UpdateInProgressState();
        }
    }


    public void UpdateInProgressState()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();

        // Once crafting is done, the parent refresh re-runs this button's Refresh, which sets
        // Completed and stops the per-frame updates.
        if (craftingData.GetPipelineCompleted(m_pipelineIndex))
        {
            m_parentArea.Refresh();
        }
        else
        {
            System.TimeSpan remainingTime = craftingData.GetPipelineTimeRemaining(m_pipelineIndex);
            m_timeRemainingText.text = GameText.GetDaysHoursMinsSecs(remainingTime);
        }
    }


    public void Select()
    {
        m_parentArea.SelectPipeline(m_pipelineIndex);
    }


    /// <summary>
    /// Passes the caller's index, not m_pipelineIndex, on to the parent area.
    /// </summary>
    public void Hurry(int pipelineIndex)
    {
        m_parentArea.SkipCrafting(pipelineIndex);
    }
}
