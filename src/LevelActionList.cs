/*
 * Stores an ordered list of level actions of many subclasses in a form Unity can save. Unity
 * serializes a List<LevelAction> field by its declared element type, so before saving, each action
 * is copied into a list for its exact class and its class name is appended to m_Types in order.
 * After loading, m_LevelActions is rebuilt by walking m_Types and taking the next entry from the
 * matching typed list. The typed lists and m_Types are only save data: they are emptied at the
 * start of each save and again after each load, leaving m_LevelActions as the working copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelActionList : ISerializationCallbackReceiver
{
    /// <summary>
    /// Number of per-type read cursors in OnAfterDeserialize; it equals the 20 typed lists below,
    /// each index 0 to 19 belonging to one type. Adding an action type needs a new list, a branch
    /// in both callbacks, a Clear in ClearSerialisedLists and a larger value here.
    /// </summary>
    private const int k_iNumTypes = 20;
    /// <summary>
    /// The working list read through GetLevelActions; its order is what the save and load steps
    /// keep intact.
    /// </summary>
    public List<LevelAction> m_LevelActions = new List<LevelAction>();


    /// <summary>
    /// Each typed list below holds only actions of one exact class, in the same relative order as
    /// in m_LevelActions, and is filled only during OnBeforeSerialize.
    /// </summary>
    public List<LevelAction_Camera> m_LevelActions_Camera =
        new List<LevelAction_Camera>();

    public List<LevelAction_Spawn> m_LevelActions_Spawner =
        new List<LevelAction_Spawn>();

    public List<LevelAction_Wait> m_LevelActions_Wait = new List<LevelAction_Wait>();

    public List<LevelAction_SendMsg> m_LevelActions_SendMsg =
        new List<LevelAction_SendMsg>();

    public List<LevelAction_PlayerSpeed>
        m_LevelActions_PlayerSpeed = new List<LevelAction_PlayerSpeed>();

    public List<LevelAction_Trigger> m_LevelAction_Trigger =
        new List<LevelAction_Trigger>();

    public List<LevelAction_PlayMusic> m_LevelActions_PlayMusic =
        new List<LevelAction_PlayMusic>();

    public List<LevelAction_Checkpoint> m_LevelActions_Checkpoint =
        new List<LevelAction_Checkpoint>();

    public List<LevelAction_MissionDialog> m_LevelActions_MissionDialog =
        new List<LevelAction_MissionDialog>();

    public List<LevelAction_Cutscene> m_LevelActions_Cutscene =
        new List<LevelAction_Cutscene>();

    public List<LevelAction_Objective> m_LevelActions_Objective =
        new List<LevelAction_Objective>();

    public List<LevelAction_SetFacing>
        m_LevelActions_SetFacing = new List<LevelAction_SetFacing>();

    public List<LevelAction_EndLevel>
        m_LevelActions_EndLevel = new List<LevelAction_EndLevel>();

    public List<LevelAction_UI> m_LevelActions_UI = new List<LevelAction_UI>();

    public List<LevelAction_ShakeCamera>
        m_LevelActions_ShakeCamera = new List<LevelAction_ShakeCamera>();

    public List<LevelAction_SFX> m_LevelActions_SFX = new List<LevelAction_SFX>();

    public List<LevelAction_PlayerToggle>
        m_LevelActions_PlayerToggle = new List<LevelAction_PlayerToggle>();

    public List<LevelAction_TriggerTutorial>
        m_LevelActions_TriggerTutorial = new List<LevelAction_TriggerTutorial>();

    public List<LevelAction_PlayerStopTimer>
        m_LevelActions_PlayerStopTimer = new List<LevelAction_PlayerStopTimer>();

    public List<LevelAction_MuteSFX> m_LevelActions_MuteSFX =
        new List<LevelAction_MuteSFX>();

    /// <summary>
    /// Class names of all saved actions in their original order, as produced by Type.ToString;
    /// OnAfterDeserialize compares them against bare class names, so they match only while the
    /// action classes sit in no namespace.
    /// </summary>
    public List<string> m_Types = new List<string>();

    /// <summary>
    /// Runs before Unity writes this object. Example: [Wait A, Camera B, Wait C] gives
    /// m_LevelActions_Wait = [A, C], m_LevelActions_Camera = [B] and m_Types = [LevelAction_Wait,
    /// LevelAction_Camera, LevelAction_Wait].
    /// </summary>
    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        // Clearing first keeps repeated saves from appending the same actions again.
        ClearSerialisedLists();

        foreach (LevelAction levelAction in m_LevelActions)
        {
            // GetType gives the exact runtime class, so a subclass of one of these types matches
            // none of the branches; an action whose class has no list is still named in m_Types
            // but is not restored on load.
            Type type = levelAction.GetType();

            if (type == typeof (LevelAction_Camera))
            {
                m_LevelActions_Camera.Add((LevelAction_Camera) levelAction);
            }

            if (type == typeof (LevelAction_Spawn))
            {
                m_LevelActions_Spawner.Add((LevelAction_Spawn) levelAction);
            }

            if (type == typeof (LevelAction_Wait))
            {
                m_LevelActions_Wait.Add((LevelAction_Wait) levelAction);
            }

            if (type == typeof (LevelAction_SendMsg))
            {
                m_LevelActions_SendMsg.Add((LevelAction_SendMsg) levelAction);
            }

            if (type == typeof (LevelAction_PlayerSpeed))
            {
                m_LevelActions_PlayerSpeed.Add((LevelAction_PlayerSpeed) levelAction);
            }

            if (type == typeof (LevelAction_Trigger))
            {
                m_LevelAction_Trigger.Add((LevelAction_Trigger) levelAction);
            }

            if (type == typeof (LevelAction_PlayMusic))
            {
                m_LevelActions_PlayMusic.Add((LevelAction_PlayMusic) levelAction);
            }

            if (type == typeof (LevelAction_Checkpoint))
            {
                m_LevelActions_Checkpoint.Add((LevelAction_Checkpoint) levelAction);
            }

            if (type == typeof (LevelAction_MissionDialog))
            {
                m_LevelActions_MissionDialog.Add(
                    (LevelAction_MissionDialog) levelAction);
            }

            if (type == typeof (LevelAction_Cutscene))
            {
                m_LevelActions_Cutscene.Add((LevelAction_Cutscene) levelAction);
            }

            if (type == typeof (LevelAction_Objective))
            {
                m_LevelActions_Objective.Add((LevelAction_Objective) levelAction);
            }

            if (type == typeof (LevelAction_SetFacing))
            {
                m_LevelActions_SetFacing.Add((LevelAction_SetFacing) levelAction);
            }

            if (type == typeof (LevelAction_EndLevel))
            {
                m_LevelActions_EndLevel.Add((LevelAction_EndLevel) levelAction);
            }

            if (type == typeof (LevelAction_UI))
            {
                m_LevelActions_UI.Add((LevelAction_UI) levelAction);
            }

            if (type == typeof (LevelAction_ShakeCamera))
            {
                m_LevelActions_ShakeCamera.Add((LevelAction_ShakeCamera) levelAction);
            }

            if (type == typeof (LevelAction_SFX))
            {
                m_LevelActions_SFX.Add((LevelAction_SFX) levelAction);
            }

            if (type == typeof (LevelAction_PlayerToggle))
            {
                m_LevelActions_PlayerToggle.Add((LevelAction_PlayerToggle) levelAction);
            }

            if (type == typeof (LevelAction_TriggerTutorial))
            {
                m_LevelActions_TriggerTutorial.Add(
                    (LevelAction_TriggerTutorial) levelAction);
            }

            if (type == typeof (LevelAction_PlayerStopTimer))
            {
                m_LevelActions_PlayerStopTimer.Add(
                    (LevelAction_PlayerStopTimer) levelAction);
            }

            if (type == typeof (LevelAction_MuteSFX))
            {
                m_LevelActions_MuteSFX.Add((LevelAction_MuteSFX) levelAction);
            }

            // Added for every action, matched or not, so m_Types ends up as long as
            // m_LevelActions.
            m_Types.Add(type.ToString());
        }
    }

    /// <summary>
    /// Runs after Unity fills the typed lists and m_Types from saved data; it rebuilds
    /// m_LevelActions and then drops the save lists.
    /// </summary>
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        // One read cursor per typed list, indexed as in the branches below.
        int[] iTypeCounter = new int[k_iNumTypes];

        int i;
        for (i = 0; i < k_iNumTypes; i++)
        {
            iTypeCounter[i] = 0;
        }

        // Rebuilt from scratch so entries present before the load are not kept beside the restored
        // ones.
        m_LevelActions.Clear();

        // Each name takes the next unread entry of its typed list. Continuing the example, names
        // Wait, Camera, Wait read Wait[0], Camera[0], Wait[1] and restore A, B, C in order. A name
        // that appears more often than its list has entries makes the indexer throw
        // ArgumentOutOfRangeException, and a name with no branch adds nothing.
        foreach (string type in m_Types)
        {
            if (type == "LevelAction_Camera")
            {
                // The post-increment reads at the current cursor, then advances it for the next
                // name of this type.
                m_LevelActions.Add(m_LevelActions_Camera[iTypeCounter[0]++]);
            }

            if (type == "LevelAction_Spawn")
            {
                m_LevelActions.Add(m_LevelActions_Spawner[iTypeCounter[1]++]);
            }

            if (type == "LevelAction_Wait")
            {
                m_LevelActions.Add(m_LevelActions_Wait[iTypeCounter[2]++]);
            }

            if (type == "LevelAction_SendMsg")
            {
                m_LevelActions.Add(m_LevelActions_SendMsg[iTypeCounter[3]++]);
            }

            if (type == "LevelAction_PlayerSpeed")
            {
                m_LevelActions.Add(m_LevelActions_PlayerSpeed[iTypeCounter[4]++]);
            }

            if (type == "LevelAction_Trigger")
            {
                m_LevelActions.Add(m_LevelAction_Trigger[iTypeCounter[5]++]);
            }

            if (type == "LevelAction_PlayMusic")
            {
                m_LevelActions.Add(m_LevelActions_PlayMusic[iTypeCounter[6]++]);
            }

            if (type == "LevelAction_Checkpoint")
            {
                m_LevelActions.Add(m_LevelActions_Checkpoint[iTypeCounter[7]++]);
            }

            if (type == "LevelAction_MissionDialog")
            {
                m_LevelActions.Add(m_LevelActions_MissionDialog[iTypeCounter[8]++]);
            }

            if (type == "LevelAction_Cutscene")
            {
                m_LevelActions.Add(m_LevelActions_Cutscene[iTypeCounter[9]++]);
            }

            if (type == "LevelAction_Objective")
            {
                m_LevelActions.Add(m_LevelActions_Objective[iTypeCounter[10]++]);
            }

            if (type == "LevelAction_SetFacing")
            {
                m_LevelActions.Add(m_LevelActions_SetFacing[iTypeCounter[11]++]);
            }

            if (type == "LevelAction_EndLevel")
            {
                m_LevelActions.Add(m_LevelActions_EndLevel[iTypeCounter[12]++]);
            }

            if (type == "LevelAction_UI")
            {
                m_LevelActions.Add(m_LevelActions_UI[iTypeCounter[13]++]);
            }

            if (type == "LevelAction_ShakeCamera")
            {
                m_LevelActions.Add(m_LevelActions_ShakeCamera[iTypeCounter[14]++]);
            }

            if (type == "LevelAction_SFX")
            {
                m_LevelActions.Add(m_LevelActions_SFX[iTypeCounter[15]++]);
            }

            if (type == "LevelAction_PlayerToggle")
            {
                m_LevelActions.Add(m_LevelActions_PlayerToggle[iTypeCounter[16]++]);
            }

            if (type == "LevelAction_TriggerTutorial")
            {
                m_LevelActions.Add(m_LevelActions_TriggerTutorial[iTypeCounter[17]++]);
            }
            if (type == "LevelAction_PlayerStopTimer")
            {
                m_LevelActions.Add(m_LevelActions_PlayerStopTimer[iTypeCounter[18]++]);
            }
            if (type == "LevelAction_MuteSFX")
            {
                m_LevelActions.Add(m_LevelActions_MuteSFX[iTypeCounter[19]++]);
            }
        }

        // From here the actions live only in m_LevelActions; the typed lists are refilled on the
        // next save.
        ClearSerialisedLists();
    }

    /// <summary>
    /// Empties m_Types and all twenty typed lists; called at the start of each save and the end of
    /// each load.
    /// </summary>
    private void ClearSerialisedLists()
    {
        m_Types.Clear();

        m_LevelActions_Camera.Clear();
        m_LevelActions_Spawner.Clear();
        m_LevelActions_Wait.Clear();
        m_LevelActions_SendMsg.Clear();
        m_LevelActions_PlayerSpeed.Clear();
        m_LevelAction_Trigger.Clear();
        m_LevelActions_PlayMusic.Clear();
        m_LevelActions_Checkpoint.Clear();
        m_LevelActions_MissionDialog.Clear();
        m_LevelActions_Cutscene.Clear();
        m_LevelActions_Objective.Clear();
        m_LevelActions_SetFacing.Clear();
        m_LevelActions_EndLevel.Clear();
        m_LevelActions_UI.Clear();
        m_LevelActions_ShakeCamera.Clear();
        m_LevelActions_SFX.Clear();
        m_LevelActions_PlayerToggle.Clear();
        m_LevelActions_TriggerTutorial.Clear();
        m_LevelActions_PlayerStopTimer.Clear();
        m_LevelActions_MuteSFX.Clear();
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers that add or remove actions change what is
    /// saved next.
    /// </summary>
    public List<LevelAction> GetLevelActions()
    {
        return m_LevelActions;
    }
}
