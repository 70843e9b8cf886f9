/*
 * Drives a box-shaped zone that owns a list of timed key events and lets other objects subscribe
 * callbacks to them. Each frame, CheckBounds tests the player's position against the box in local
 * space. On entry, the listener becomes the manager's single active listener, and the previous
 * active listener first runs the default behaviour of every subscriber it still holds. Only the
 * active listener advances its events, after a delay counted from activation, and each event that
 * fires calls and then drops all of its subscribers. Unsubscribe requests queued with
 * MarkUnsubscribe are applied at the end of each notification pass.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
[RequireComponent( typeof( BoxCollider ) )]

public class KeyEventListener : MonoBehaviour
{
    private static TalroLor s_Log = TalroLor.Create("KeyEvents");

    public const float k_handleSize = 0.75f;
    public const float k_handleSpacing = 0.35f;
    public static Color k_gizmoCol = new Color(1f, 1f, 0.6f);

    /// <summary>
    /// Source of the key events; its event IDs become the keys of m_SubscribedListeners in
    /// CreateLists.
    /// </summary>
    [SerializeField] private KeyEventList m_keyEventList;
    /// <summary>
    /// Key under which Init registers this listener with KeyEventManager; responders and
    /// unsubscribe requests find it through this ID.
    /// </summary>
    [SerializeField] private string m_listenerID = string.Empty;

    // ================================================================
    // Subscribers
    public delegate void OnNotify( object target, string data );
    public delegate void OnCommandNotify( object target, WaypointCommand wpCommand );

    /// <summary>
    /// Holds one subscription in one of two forms. The string form fills the OnNotify fields and
    /// m_data, the command form fills the OnCommandNotify fields and m_commandData, and the unused
    /// form is left null so NotifySubscribers and CleanUpSubscriptions can tell them apart.
    /// </summary>
    public struct Subscriber
    {
        public OnNotify m_callback;
        /// <summary>
        /// Called instead of m_callback when the subscription can no longer be served, for example
        /// when another listener takes over.
        /// </summary>
        public OnNotify m_defaultBehaviour;
        public string m_data;

        // Command Usage
        public WaypointCommand m_commandData;
        public OnCommandNotify m_command;
        public OnCommandNotify m_defaultCommand;

        public Subscriber( OnNotify callback, OnNotify defaultCallback, string refData = "")
        {
            m_callback          = callback;
            m_data              = refData;
            m_defaultBehaviour  = defaultCallback;

            m_command           = null;
            m_commandData       = null;
            m_defaultCommand    = null;
        }

        public Subscriber( OnCommandNotify command, OnCommandNotify defaultCommand, WaypointCommand refData = null )
        {
            m_callback          = null;
            m_data              = string.Empty;
            m_defaultBehaviour  = null;

	        m_command           = command;
	        m_commandData       = refData;
	        m_defaultCommand    = defaultCommand;
	    }
    }

    // ================================================================
    // Unsubscription info
    public struct UnsubscribeInfo
    {
        /// <summary>
        /// Two request forms exist. With a responder, m_eventID stays empty and every event of that
        /// responder is unsubscribed; without one, only m_eventID is. UnsubscribeEvents picks the
        /// form by checking m_responder first.
        /// </summary>
        public KeyEventResponder    m_responder;
        public string               m_refID;
        public string               m_eventID;
        public string               m_listenerID;

        public UnsubscribeInfo( KeyEventResponder responder, string refID )
        {
            m_responder     = responder;
            m_refID         = refID;
            m_eventID       = string.Empty;
            m_listenerID    = responder.GetListenerID();
        }

        public UnsubscribeInfo( string eventID, string refID, string listenerID )
        {
            m_responder     = null;
            m_refID         = refID;
            m_eventID       = eventID;
            m_listenerID    = listenerID;
        }
    }

    // ================================================================
    // Listener
    private Dictionary<string, Dictionary<string, Subscriber>>  m_SubscribedListeners   = new Dictionary<string, Dictionary<string, Subscriber>>();
    /// <summary>
    /// Requests from MarkUnsubscribe, held until HandleUnsubscribes runs at the end of the next
    /// NotifySubscribers call on this listener.
    /// </summary>
    private List<UnsubscribeInfo>                               m_UnsubscribeList       = new List<UnsubscribeInfo>();
    private BoxCollider                                         m_triggerArea;
    private Player                                              m_player;
    private Vector3                                             m_prevPlayerPos         = Vector3.zero;
    
    /// <summary>
    /// Seconds this listener must stay active before ProcessEvents runs; m_timer counts up from
    /// zero and is reset each time this listener takes over.
    /// </summary>
    private float                                               m_delayEnableTime;
    private float                                               m_timer;
    /// <summary>
    /// Suffix counter for generated reference IDs; reset to zero in CreateLists.
    /// </summary>
    private int                                                 m_idCount;
    /// <summary>
    /// Set when this listener becomes active. From then on, while it is not the active listener,
    /// Subscribe runs the default behaviour instead of registering.
    /// </summary>
    private bool                                                m_hasBeenActive;
    /// <summary>
    /// Set when an already-fired event is subscribed with the unsubscribe-all flag; after that,
    /// every Subscribe call on this listener returns without doing anything.
    /// </summary>
    private bool                                                m_subscriptionsDisabled;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Resets state, registers under m_listenerID (replacing any listener already there with the
    /// same ID) and rebuilds the empty subscriber tables; CheckBounds calls it again if the
    /// collider reference is lost.
    /// </summary>
    private void Init()
    {
        m_triggerArea               = GetComponent<BoxCollider>();
        m_triggerArea.isTrigger     = true;
        // The collider takes no part in physics triggers; CheckBounds reads its center and size
        // for a manual containment test instead.
        m_triggerArea.enabled       = false;
        m_hasBeenActive             = false;
        m_subscriptionsDisabled     = false;

        KeyEventManager.GetInstance().AddListener( m_listenerID, this );

        CreateLists();
    }

    /// <summary>
    /// Maps each key event ID to an empty table of reference ID to Subscriber, and duplicate event
    /// IDs share one table. Subscribe only accepts event IDs present here, so the tables must be
    /// rebuilt before events can gain subscribers again after CleanUpSubscriptions empties them.
    /// </summary>
    private void CreateLists()
    {
        m_SubscribedListeners.Clear();
        m_idCount = 0;

        List<KeyEvent> keyEvents = m_keyEventList.GetKeyEvents();
        foreach( KeyEvent keyEvent in keyEvents )
        {
            string eventID = keyEvent.GetID();
            if( !m_SubscribedListeners.ContainsKey( eventID ) )
            {
                m_SubscribedListeners.Add( eventID, new Dictionary<string, Subscriber>() );
            }
        }
    }

    //================================================================
    // Update
    private void Update()
    {
        // Runs every frame on every listener, so the active listener can change before events are
        // processed below.
        CheckBounds();

        // Do we have a listener?
        if( IsActiveListener() )
        {
            // The frame whose added time crosses the delay only counts; processing starts on the
            // next frame. Example: with a delay of 0.5 and 0.2 per frame, m_timer goes 0, 0.2,
            // 0.4, 0.6, and the fourth Update after activation processes.
            if( m_timer >= m_delayEnableTime )
            {
                ProcessEvents();
            }
            else
            {
                m_timer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Calls Process on every key event and notifies the subscribers of each one that reports
    /// firing this frame.
    /// </summary>
    private void ProcessEvents()
    {
        // Process timers
        // Cache this list because the processing itself may trigger another keyconfiguration and edit the list.
        List<KeyEvent> keyEvents = new List<KeyEvent>( m_keyEventList.GetKeyEvents() );
        foreach( KeyEvent keyEvent in keyEvents )
        {
            // Check for timer alarm.
            bool bFired = keyEvent.Process();
            // The key is checked because CleanUpSubscriptions can have emptied the table, and
            // NotifySubscribers indexes it directly.
            if (bFired && m_SubscribedListeners.ContainsKey(keyEvent.GetID()))
            {
                // Someone is listening for the event that just fired
                NotifySubscribers( keyEvent.GetID() );
            }
        }
    }

    /// <summary>
    /// Returns IsDone of the first event with a matching ID, or false when no event has that ID.
    /// </summary>
    bool AlreadyFired(string eventID)
    {
        List<KeyEvent> keyEvents = m_keyEventList.GetKeyEvents();
        foreach (KeyEvent keyEvent in keyEvents)
        {
            if (keyEvent.GetID() == eventID)
            {
                return keyEvent.IsDone();
            }
        }

        return false;
    }

    /// <summary>
    /// Calls each subscriber of eventID once, with a null target and the data stored at
    /// subscription time, then removes them all. A subscriber therefore hears an event at most once
    /// and must subscribe again to hear more. Returns the number of subscribers visited, including
    /// any whose callbacks are both null. The key must exist, since the indexer throws otherwise.
    /// </summary>
    private int NotifySubscribers( string eventID )
    {
        int numNotified = 0;

        if( m_SubscribedListeners[eventID].Count > 0 )
        {
            // Copy subscribers into a temp list so that if any function reenter and unsubscribes (common behaviour),
            // we dont break the loop while iterating.
            Dictionary<string, Subscriber> tempSubList = new Dictionary<string, Subscriber>();
            foreach( KeyValuePair<string, Subscriber> subEntry in m_SubscribedListeners[eventID] )
            {
                tempSubList.Add( subEntry.Key, subEntry.Value );
            }

            foreach( KeyValuePair<string, Subscriber> subEntry in tempSubList )
            {
                Subscriber sub = subEntry.Value;

                OnNotify 		notify = sub.m_callback;
                OnCommandNotify	cmd = sub.m_command;
                // The string callback takes precedence; a subscriber built with the command
                // constructor has it null, so its command runs instead.
                if( notify != null )
                {
                    notify( null, sub.m_data );               
                }
                else if( cmd != null )
                {
                    cmd( null, sub.m_commandData );
                }

				++numNotified;
            }

            // Clear the original dictionary
            m_SubscribedListeners[eventID].Clear();
        }

        // Runs even when nobody was subscribed, so queued unsubscribes are applied after any fired
        // event.
        HandleUnsubscribes();

        return numNotified;
    }

    //================================================================
    // CheckBounds
    private void CheckBounds()
    {
        // The player is looked up lazily, and the frame that finds it does no bounds test.
        if( m_player == null )
        {
            m_player = Game.GetInstance().GetPlayer();
        }
        else
        {
            Vector3 playerPos = m_player.transform.position;
            if( playerPos != m_prevPlayerPos )
            {
                if( m_triggerArea == null )
                {
                    Init();
                }

                // Computes the box corners in the collider's local space and converts the player
                // into that space, so the transform's rotation and scale are respected. Example:
                // center (0,1,0) and size (2,2,2) give min (-1,0,-1) and max (1,2,1).
                Vector3 min = m_triggerArea.center - 0.5f * m_triggerArea.size;
                Vector3 max = min + m_triggerArea.size;
                Vector3 playerPosInLocal = transform.InverseTransformPoint( playerPos );

                // Strict comparisons, so a player exactly on a face counts as outside.
                if( playerPosInLocal.x > min.x && playerPosInLocal.y > min.y && playerPosInLocal.z > min.z &&
                    playerPosInLocal.x < max.x && playerPosInLocal.y < max.y && playerPosInLocal.z < max.z )
                {
                    // Inside area, take over top listener work.
                    KeyEventListener activeListener = KeyEventManager.GetInstance().GetActiveListener();

                    // Taking over first flushes the previous listener's remaining subscribers
                    // through their default behaviours, then restarts the delay timer.
                    if( activeListener != this )
                    {
                        if( activeListener != null )
                        {
                            activeListener.CleanUpSubscriptions();
                        }

                        m_timer = 0.0f;
                        KeyEventManager.GetInstance().SetActiveListener( this );
                        m_hasBeenActive = true;
                    }
                }
                else
                {
                    // Outside area, is this listener the currently active one?
                    KeyEventListener activeListener = KeyEventManager.GetInstance().GetActiveListener();

                    // Only the active listener lets go; leaving another listener's box does
                    // nothing, and afterwards no listener is active until the player enters some
                    // box.
                    if( activeListener == this )
                    {
                        activeListener.CleanUpSubscriptions();
                        KeyEventManager.GetInstance().SetActiveListener( null );
                    }
                }
            }
        }
    }

    //================================================================
    // GETTERS & SETTERS
    public List<KeyEvent> GetKeyEventsList()
    {
        // Creates an empty list on demand so callers never get null here.
        if( m_keyEventList == null )
        {
            m_keyEventList = new KeyEventList();
        }

        return m_keyEventList.GetKeyEvents();
    }

    public string GetID()
    {
        return m_listenerID;
    }

    public void SetID( string newID )
    {
        m_listenerID = newID;
    }

    // Subscribe to main event Manager.
    public void Subscribe( KeyEventSub newSub, OnNotify callback, OnNotify defaultCallback, ref string refID )
    {
        // Register the new subscription.
        string eventID = newSub.GetEventID();

        // Empty event IDs, and any call on a listener disabled by an unsubscribe-all subscription,
        // are ignored without calling any callback.
        if( eventID != string.Empty && !m_subscriptionsDisabled )
        {
            // We can only subscribe if we're the main listener!
            KeyEventListener activeListener = KeyEventManager.GetInstance().GetActiveListener();
            // A listener that was active once but no longer is cannot take subscribers, so the
            // caller gets its default behaviour at once; a listener never yet active still
            // registers.
            if( m_hasBeenActive && activeListener != this )
            {
                if( defaultCallback != null )
                {
                    defaultCallback( null, string.Empty );
                }

                return;
            }

            // Event IDs not in this listener's key event list are dropped silently.
            if( m_SubscribedListeners.ContainsKey( eventID ) )
            {
                // An empty refID gets a generated one written back through ref. For example, event
                // "Door" with m_idCount 3 gives "Door_3" and the counter becomes 4. A caller that
                // reuses the same variable keeps that ID for later subscriptions.
                if( refID == string.Empty )
                {
                    refID = eventID + "_" + m_idCount;
                    ++m_idCount;
                }


                // We've already fired the event, so let's just do the default behaviour once and move on.
				if( activeListener == this && AlreadyFired( eventID ) )
                {
                    if( defaultCallback != null )
                    {
                        defaultCallback( null, string.Empty );
                    }

                    // This subscription should remove the unsubscribe behaviour for all.
                    if( newSub.GetUnsubscribeAll() )
                    {
                        m_subscriptionsDisabled = true;
                    }

                    return;
                }

                // A null callback, or a refID already present for this event, is not registered,
                // so the first subscription under a refID wins.
                if( callback != null && !m_SubscribedListeners[eventID].ContainsKey( refID ) )
                {
                    m_SubscribedListeners[eventID].Add( refID, new Subscriber( callback, defaultCallback, newSub.GetData() ) );
                }
            }
        }
    }

    // Subscribe to main event Manager for FSM.
    public void Subscribe(KeyEventSub newSub, OnCommandNotify command, OnCommandNotify defaultCommand, ref string refID)
    {
        // Register the new subscription.
        string eventID = newSub.GetEventID();

        // Same gates as the OnNotify overload, with commands in place of string callbacks.
        if (eventID != string.Empty && !m_subscriptionsDisabled)
        {
            // We can only subscribe if we're the main listener!
            KeyEventListener activeListener = KeyEventManager.GetInstance().GetActiveListener();
            if (m_hasBeenActive && activeListener != this)
            {
                if (defaultCommand != null)
                {
                    defaultCommand(null, null);
                }

                return;
            }

            if (m_SubscribedListeners.ContainsKey(eventID))
            {
                if (refID == string.Empty)
                {
                    refID = eventID + "_" + m_idCount;
                    ++m_idCount;
                }

                // We've already fired the event, so let's just do the default behaviour once and move on.
				if( activeListener == this && AlreadyFired(eventID) )
                {
                    // Unlike the string overload, an already-fired event runs the command itself
                    // with the subscription's waypoint data, and the default command runs only
                    // when no command was given. A non-command subscription with a command runs
                    // nothing here.
                    if( command != null )
                    {		       
 						KeyEventSub_Command castCmd = newSub as KeyEventSub_Command;
                        if( castCmd != null ){
	                        command( null, castCmd.GetWaypointData() );
                        }
                    }
                    else if (defaultCommand != null)
                    {
                        defaultCommand(null, null);
                    }

                    // This subscription should remove the unsubscribe behaviour for all.
                    if (newSub.GetUnsubscribeAll())
                    {
                        m_subscriptionsDisabled = true;
                    }

                    return;
                }

                if (command != null)
                {
					KeyEventSub_Command castCmd = newSub as KeyEventSub_Command;
                    // Only KeyEventSub_Command subscriptions carry waypoint data, so other
                    // subscription types are not registered by this overload.
                    if( castCmd != null &&  !m_SubscribedListeners[eventID].ContainsKey(refID) )
                    {
                        m_SubscribedListeners[eventID].Add(refID, new Subscriber(command, defaultCommand, castCmd.GetWaypointData()));
                    }
                }
            }
        }
    }

    // Unsubscribe from main event manager.
    public void Unsubscribe( string eventID, string refID )
    {
        // The event ID must be a key of the table, since the indexer throws otherwise; a missing
        // refID is ignored.
        Dictionary<string, Subscriber> subs = m_SubscribedListeners[eventID];
        subs.Remove( refID );
    }

    /// <summary>
    /// Removes refID from every event table, for callers that registered one refID on several
    /// events.
    /// </summary>
    public void UnsubscribeAll( string refID )
    {
        foreach( KeyValuePair<string, Dictionary<string, Subscriber>> pair in m_SubscribedListeners )
        {
            if( pair.Value.ContainsKey( refID ) )
            {
                pair.Value.Remove( refID );
            }
        }
    }

    /// <summary>
    /// Runs the default behaviour of every subscriber still waiting, the string form before the
    /// command form, then empties the whole table, event keys included. Copies are iterated so
    /// callbacks that change the tables do not break the loops.
    /// </summary>
    private void CleanUpSubscriptions()
    {
        // If we were the main listener, clean up all subscriptions that are left (OnEventMissed behaviours).
        if( m_SubscribedListeners.Count > 0 )
        {
            foreach( KeyValuePair<string, Dictionary<string, Subscriber>> pair in new List<KeyValuePair<string, Dictionary<string, Subscriber>>>( m_SubscribedListeners ) )
            {
                Dictionary<string, Subscriber> subs = pair.Value;

                if( subs.Count > 0 )
                {
                    foreach( KeyValuePair<string, Subscriber> pair2 in new List<KeyValuePair<string, Subscriber>>( subs ) )
                    {
                        OnNotify 		callback = pair2.Value.m_defaultBehaviour;
                        OnCommandNotify command = pair2.Value.m_defaultCommand;

                        if( callback != null )
                        {
                            callback( null, string.Empty );
                        }
                        else if( command != null )
                        {
                            command( null, null );
                        }
                    }
                }
            }

            m_SubscribedListeners.Clear();
        }
    }

    // Self Checking
    private bool IsActiveListener()
    {
        return KeyEventManager.GetInstance().GetActiveListener() == this;
    }

    //================================================================
    // External unsubscription
    public void MarkUnsubscribe( KeyEventResponder responder, string refID )
    {
        // The request waits in m_UnsubscribeList until this listener next notifies, and it may
        // target a different listener.
        m_UnsubscribeList.Add( new UnsubscribeInfo( responder, refID ) );
    }

    public void MarkUnsubscribe( string eventID, string refID, string listenerID )
    {
        m_UnsubscribeList.Add( new UnsubscribeInfo( eventID, refID, listenerID ) );
    }

    private void UnsubscribeEvents( UnsubscribeInfo unSubInfo )
    {
        // Responder form: removes the refID from every event the responder subscribes to, on the
        // listener named by the responder's current ID.
        if( unSubInfo.m_responder != null )
        {
            List<KeyEventSub> subList = unSubInfo.m_responder.GetKeyEventSubs();

            foreach( KeyEventSub sub in subList )
            {
                KeyEventManager.GetInstance().GetListenerByID( unSubInfo.m_responder.GetListenerID() ).Unsubscribe( sub.GetEventID(), unSubInfo.m_refID );
            }
        }
        else if( unSubInfo.m_eventID != string.Empty )
        {
            // Event form: removes one refID from one event on the named listener. A request with
            // neither a responder nor an event ID does nothing.
            KeyEventManager.GetInstance().GetListenerByID( unSubInfo.m_listenerID ).Unsubscribe( unSubInfo.m_eventID, unSubInfo.m_refID );
        }
    }

    private void HandleUnsubscribes()
    {
        foreach( UnsubscribeInfo unSubInfo in m_UnsubscribeList )
        {
            UnsubscribeEvents( unSubInfo );
        }
        // The queue is emptied after each pass, so each request is applied once.
        m_UnsubscribeList.Clear();
    }
}
