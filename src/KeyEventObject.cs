/*
 * Turns a responder's configured subscriptions into callbacks on this object. At Start, each
 * subscription's function name is resolved by reflection to a public method of the runtime type.
 * That method is bound as an OnNotify delegate and passed, with StartDefaultBehaviour as the
 * fallback, to the listener named by the responder. The public action methods match that
 * delegate's signature so they can be chosen by name, and subclasses can add more and override
 * Start.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Globalization;
using System.Collections.Generic;


public class KeyEventObject : MonoBehaviour
{
    [SerializeField] protected KeyEventResponder    m_KeyEventResponder;
    /// <summary>
    /// Shared by every subscription of this object: the listener writes a generated ID into it on
    /// the first accepted subscription, and later ones reuse it.
    /// </summary>
    protected string                                m_sRefID = string.Empty;

    protected virtual void Start()
    {
        if( m_KeyEventResponder == null )
        {
            m_KeyEventResponder = new KeyEventResponder();
        }

        List<KeyEventSub> KeyEventSubs =  m_KeyEventResponder.GetKeyEventSubs();
        string listenerID = m_KeyEventResponder.GetListenerID();

        // An object with no listener ID subscribes to nothing.
        if( listenerID != string.Empty )
        {
            foreach( KeyEventSub Sub in KeyEventSubs )
            {
                // The lookup uses the runtime type, so methods of a subclass can be named too. The
                // method must be public and take (object, string), or creating the delegate
                // throws.
                MethodInfo info = GetType().GetMethod( Sub.GetFunctionName() );
                MethodInfo infoDefault = GetType().GetMethod("StartDefaultBehaviour" );

                KeyEventListener.OnNotify callback          = (KeyEventListener.OnNotify) System.Delegate.CreateDelegate( typeof( KeyEventListener.OnNotify ), this, info );
                KeyEventListener.OnNotify defaultCallback   = (KeyEventListener.OnNotify) System.Delegate.CreateDelegate(typeof(KeyEventListener.OnNotify), this, infoDefault);

                // A listener ID with no registered listener is skipped silently, so the listener
                // must have run Awake before this Start.
                KeyEventListener listener = KeyEventManager.GetInstance().GetListenerByID( listenerID );
                if( listener != null )
                {
                    listener.Subscribe( Sub, callback, defaultCallback, ref m_sRefID );
                }
            }
        }
    }

    private void Update()
    {
    }

    //=========================================
    // GETTERS AND SETTERS
    //=========================================
    public KeyEventResponder GetKeyEventResponder()
    {
        if( m_KeyEventResponder == null )
        {
            m_KeyEventResponder = new KeyEventResponder();
        }

        return m_KeyEventResponder;
    }

    //=========================================
    // ACTIONS
    //=========================================
    public void StartDefaultBehaviour( object target, string data = "" )
    {
        // Base is empty
    }

    /// <summary>
    /// Expects data as "unitID,source" or "unitID,source,delay". For example, "Guard,2,1.5" kills
    /// every attackable object with ID Guard, using AttackSource value 2, after 1.5 seconds. Empty
    /// data does nothing, while fewer than two fields or non-numeric values make parsing throw.
    /// </summary>
    public void KillUnit( object target, string data )
    {
        if (!string.IsNullOrEmpty(data))
        {
            string[]        args        = data.Split( new char[] { ',' } );
            string          unitIDtoKill = args[0];
            AttackSource    unitAttkSrc = (AttackSource)int.Parse( args[1] );
            float           delay       = 0.0f;
            if (args.Length > 2 && args[2] != null)
            {
                // Invariant culture, so the decimal separator is always '.' whatever the device
                // locale.
                delay = float.Parse( args[2], CultureInfo.InvariantCulture );
            }
            // Could take a delay, kill all units with those stuff!
            StartCoroutine( DelayedKillAllAttackableObjectWithID( unitIDtoKill, unitAttkSrc, delay ));
        }
    }

    public void SwitchOff( object target, string data = "" )
    {
        gameObject.SetActive( false );
    }

    public void PlayAnim( object target, string data = "" )
    {
        Animation anim = GetComponent<Animation>();
        if( anim != null )
        {
            anim.Play();
        }
    }

    public void PlayAnimReversed( object target, string data = "" )
    {
        Animation anim = GetComponent<Animation>();
        if( anim != null )
        {
            foreach( AnimationState state in anim )
            {
                // A negative speed with time set to the clip's end makes each state play backwards
                // from its last frame.
                anim[ state.name ].speed = (-1.0f);                
                anim[ state.name ].time = anim[ state.name ].length;
            }

            anim.Play();
        }
    }

    public void EnableAttackable( object target, string data = "" )
    {
        AttackableObject atkObj = GetComponent<AttackableObject>();
        if( atkObj != null )
        {
            // The component and collider are toggled together so the object can or cannot be hit.
            atkObj.enabled = true;
        }

        Collider col = GetComponent<Collider>();
        if( col != null )
        {
            col.enabled = true;
        }
    }

    public void DisableAttackable( object target, string data = "" )
    {
        AttackableObject atkObj = GetComponent<AttackableObject>();
        if( atkObj != null )
        {
            atkObj.enabled = false;
        }

        Collider col = GetComponent<Collider>();
        if( col != null )
        {
            col.enabled = false;
        }
    }

    public void TriggerDestroy( object target, string data = "" )
    {
        AttackableSceneryItem Item = GetComponent<AttackableSceneryItem>();

        if( Item != null )
        {
            Item.enabled = true;
            Item.Trigger( null );
        }
    }

    //=========================================
    // UTILS AND INTERNAL STUFF
    //=========================================
    private IEnumerator DelayedKillAllAttackableObjectWithID( string UnitID, AttackSource atkSrc, float delay )
    {
        // Waits delay seconds of scaled game time, then kills every attackable object with that
        // ID.
        yield return new WaitForSeconds( delay );
        AttackableObjectManager.KillAllAttackableObjectsWithID( UnitID, atkSrc );
    }
}
