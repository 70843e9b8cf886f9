/*
 * Runs a list of level actions one after another. Once started, each frame processes only the
 * front action and removes it when it reports completion, and the sequencer finishes when the list
 * is empty. Begin acts only in the Waiting state, so a sequencer runs at most once. With a
 * key-event trigger, Start subscribes, and the handler calls Begin and then unsubscribes. The file
 * also declares a serializable record of settings for a timed action.
 */
using UnityEngine;

[System.Serializable]
public class FightSequence_TimelineAction
{
    public FSAction m_action;
    public float m_time;
    public Animator m_anim;
    public Transform m_audioTransform;
    public ParticleSystem m_particles;
    public GameObject m_ObjectToDestroy;
    public GameObject m_CharacterFXObject;
    public string m_CharacterFXEffectID;

    public bool m_triggered = false;
    public string m_animTrigger = string.Empty;
    public string m_audioID = string.Empty;
}

public class LevelActionSequencer : MonoBehaviour
{
    protected enum EState
    {
        Waiting,
        Processing,
        Finished
    }

    /// <summary>
    /// Mirrors the Finished state: true before Begin, false while processing, true again at the
    /// end.
    /// </summary>
    protected bool m_IsDone = true;

    protected EState m_eState = EState.Waiting;

    const float k_fHandleSize = 0.75f;
    const float k_fHandleSpacing = 0.35f;

    [SerializeField]
    protected LevelActionList m_LevelActionList = null;

    public SequencerTrigger m_Trigger;
    public string m_KeyEventListenerID = string.Empty;
    public string m_KeyEventID = string.Empty;
    private bool m_bKeyEventSubscribed = false;

    public string Notes;

    public virtual void Start()
    {
        if (m_Trigger == SequencerTrigger.KeyEvent)
        {
            SubscribeToKeyEvent();
        }
    }

    public bool IsProcessing { get { return m_eState == EState.Processing; } }
    public bool IsFinished { get { return m_eState == EState.Finished; } }

    private System.Collections.Generic.List<LevelAction> m_ProcessingActions = new System.Collections.Generic.List<LevelAction>();

    public virtual void Begin()
    {
        if (m_eState == EState.Waiting)
        {
            m_eState = EState.Processing;
            m_IsDone = false;
            m_ProcessingActions.Clear();
            
            // Begin needs m_LevelActionList to be set, whereas GetLevelActions creates an empty
            // list on demand.
            m_ProcessingActions = m_LevelActionList.GetLevelActions();
        }
    }

    public virtual void Update()
    {
        if (m_eState == EState.Processing)
        {
            m_IsDone = false;
            // An empty action list goes straight to the finished check below.
            if (m_ProcessingActions.Count > 0)
            {
                LevelAction curAction = m_ProcessingActions[0];
                // At most one action advances per frame, so the next action starts on the
                // following frame.
                if (curAction.InternalProcess(Time.deltaTime) == true)
                {
                    m_ProcessingActions.Remove(curAction);
                }
            }

            if (m_ProcessingActions.Count <= 0)
            {
                m_IsDone = true;
                m_eState = EState.Finished;
            }
        }
    }

    public System.Collections.Generic.List<LevelAction> GetLevelActions()
    {
        if(m_LevelActionList == null)
        {
            m_LevelActionList = new LevelActionList();
        }

        return m_LevelActionList.GetLevelActions();
    }
    /// <summary>
    /// Registered as both callbacks in SubscribeToKeyEvent; Begin does nothing unless the sequencer
    /// is still Waiting.
    /// </summary>
    public void OnKeyEvent(object target, string param = "")
    {
        if (m_Trigger == SequencerTrigger.KeyEvent)
        {
            Begin();
            UnsubscribeFromKeyEvent();
        }
    }

    private void UnsubscribeFromKeyEvent()
    {
        if (m_bKeyEventSubscribed == true)
        {
            KeyEventManager.GetInstance().GetListenerByID(m_KeyEventListenerID).MarkUnsubscribe(m_KeyEventID, m_KeyEventSubscriptionRef, m_KeyEventListenerID);
            m_bKeyEventSubscribed = false;
        }
    }

    /// <summary>
    /// Each subscription gets a distinct reference from the shared counter, such as
    /// LevelActionSequencer[KE0] and then [KE1]. It is passed by ref, so the stored value is
    /// whatever the listener leaves there, and that value is later passed to MarkUnsubscribe.
    /// </summary>
    private string m_KeyEventSubscriptionRef = string.Empty;
    private static int s_iKeyEventSubID = 0;
    private void SubscribeToKeyEvent()
    {
        if (m_bKeyEventSubscribed == false)
        {
            KeyEventSub kevsub = new KeyEventSub_Cue();
            kevsub.SetEventID(m_KeyEventID);
            m_KeyEventSubscriptionRef = string.Format("LevelActionSequencer[KE{0}]", s_iKeyEventSubID++);
            KeyEventManager.GetInstance().GetListenerByID(m_KeyEventListenerID).Subscribe(kevsub, OnKeyEvent, OnKeyEvent, ref m_KeyEventSubscriptionRef);
            m_bKeyEventSubscribed = true;
        }
    }
}
