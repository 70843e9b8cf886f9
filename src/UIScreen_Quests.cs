using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the quest slots, reusing panels cloned from a template, and has the NPC celebrate if any
/// quest is completed.
/// </summary>
public class UIScreen_Quests : UIFrontEndScreen
{
    public static UIScreen_Quests s_instance = null;

    public UIQuestPanel m_questPanelTemplate = null;

    private List<UIQuestPanel> m_questPanels = new List<UIQuestPanel>();

    public UIScreen_Quests()
    {
        s_instance = this;
    }

    public static UIScreen_Quests GetInstance()
    {
        return s_instance;
    }

    public override void Exit()
    {
         base.Exit();
    }

    public override void BeginEnter()
    {
        // animations and particle effects make use of player level
        // so refresh this beforehand
        GameData.GetInstance().GetPlayerData().RecalcStats();
        base.BeginEnter();
    }

    public override void Enter()
    {
        // The template is kept hidden and only used for cloning; panels from earlier visits are
        // hidden, then reused in order.
        m_questPanelTemplate.gameObject.SetActive( false );
        for( int i = 0; i < m_questPanels.Count; ++i )
        {
            m_questPanels[ i ].gameObject.SetActive( false );
        }
        
        List<QuestSlot> questSlots = GameData.GetInstance().GetQuestSystem().GetQuestSlots();
        int panelsUsed = 0;
        bool hasCompletedQuest = false;
        foreach( QuestSlot slot in questSlots )
        {
            bool shouldDisplayQuest = true;
            
            if( shouldDisplayQuest )
            {
                if( panelsUsed >= m_questPanels.Count )
                {
                    // New panels are created only when there are more slots than panels, and are
                    // parented next to the template without keeping world position.
                    GameObject newPanelGameObject = Object.Instantiate( m_questPanelTemplate.gameObject ) as GameObject;
                    newPanelGameObject.transform.SetParent( m_questPanelTemplate.transform.parent, false );
                    
                    m_questPanels.Add( newPanelGameObject.GetComponent<UIQuestPanel>() );
                }
                
                m_questPanels[ panelsUsed ].Init( slot );
                m_questPanels[ panelsUsed ].gameObject.SetActive( true );
            
                ++panelsUsed;
                
                if( slot.IsCompleted() )
                {
                    hasCompletedQuest = true;
                }
            }
        }
        
        // Assumes at least one panel exists, and hides the separator on the last panel in the
        // list, which may be a hidden leftover when there are fewer slots than before.
        m_questPanels[ m_questPanels.Count - 1 ].HideSeparator();
        
        QuestsNPC npc = FrontEnd.GetInstance().GetQuestsNPC();
        npc.gameObject.SetActive( true );
        if( hasCompletedQuest )
        {
            npc.PlayAnimation( QuestsNPC.EAnimation.Celebrate );
        }
        else
        {
            npc.PlayAnimation( QuestsNPC.EAnimation.Idle );
        }

        base.Enter();
    }
    
    private void OnApplicationPause( bool isPaused )
    {
        // we only need to care about the "holding" UI coming back into
        // focus, and no care about going out of focus
        if( isPaused )
        {
            return;
        }
        
        // we may have refreshed/replaced a quest in the background
        // while the app was in suspended mode
        //
        // sadly, refresh can't take this into account
        // and we *do* always want the animation so we can't use refreshIfNeeded
        for( int i = 0; i < m_questPanels.Count; ++i )
        {
            m_questPanels[ i ].Refresh();
        }
    }
}
