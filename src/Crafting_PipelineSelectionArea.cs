/*
 * Manages the four pipeline buttons and stores the selected pipeline in the crafting data. When
 * the selection changes, it switches the crafting screen to crafting mode and redraws both the
 * buttons and the screen. Buttons call back here to select, report completion or skip crafting.
 */
using UnityEngine;


public class Crafting_PipelineSelectionArea : MonoBehaviour
{
    [SerializeField] private Crafting_PipelineButton[] m_pipelineButtons;

    [SerializeField] private UIScreen_Crafting m_parentScreen;


    public void Refresh()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int currentlySelectedPipeline = craftingData.GetCurrentlySelectedPipelineIndex();

        // Assumes at least four buttons in the array. A selection of -1 matches no index, so no
        // button is highlighted.
        for (int i = 0; i < 4; ++i)
        {
            m_pipelineButtons[i].Refresh(i == currentlySelectedPipeline);
        }
    }


    public void SelectPipeline(int pipeline)
    {
        // The selection is stored before the buttons and the screen refresh, so both read the new
        // index.
        GameData.GetInstance().GetCraftingData().SetCurrentlySelectedPipeline(pipeline);
        m_parentScreen.SetMode(CraftingScreenMode.Crafting);

        Refresh();

        m_parentScreen.RefreshAll();
    }


    public void SelectAppropriatePipeline()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();

        // Picks the first completed pipeline, then the first free one, then 0. Negative results
        // mean none was found; for example, none completed and none free gives 0.
        int pipelineIndex = craftingData.GetFirstCompletedPipeline();
        if (pipelineIndex < 0)
        {
            pipelineIndex = craftingData.GetFirstFreePipeline();
            if (pipelineIndex < 0)
            {
                pipelineIndex = 0;
            }
        }

        SelectPipeline(pipelineIndex);
    }


    public void SelectNoPipeline()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        // Clears the selection without a refresh, so highlights remain until the next Refresh.
        craftingData.SetCurrentlySelectedPipeline(-1);
    }


    public void SelectFirstPipeline()
    {
        SelectPipeline(0);
    }


    public void SkipCrafting(int pipelineIndex)
    {
        m_parentScreen.SkipCrafting(pipelineIndex);
    }
}
