/*
 * A base for components that adapt to runtime context, currently only whether ForceTouchProcessor
 * reports the pencil in use. Each of Awake, OnEnable and Start calls Init until the subclass sets
 * m_initialised. It then refreshes if m_refreshWhen names that callback. With Manual, only an
 * explicit CheckContextAndRefresh call refreshes. A subclass that never sets m_initialised in Init
 * gets Init again on every callback.
 */
using UnityEngine;

public abstract class PTContextDependentObject : MonoBehaviour
{
    [SerializeField]
    RefreshPoints m_refreshWhen = RefreshPoints.OnEnable;

    public enum RefreshPoints
    {
        Awake,
        Start,
        OnEnable,
        Manual,
    }

    /// <summary>
    /// Fresh flags are gathered on every call, so each refresh sees the current pencil state.
    /// </summary>
    public void CheckContextAndRefresh()
    {
        ContextFlags    contextFlags    = new ContextFlags();
        contextFlags.iPadProPencilInUse = ForceTouchProcessor.IsPencilInUse;

        Refresh( contextFlags );
    }

    
    void Awake()
    {
        if( !m_initialised )
        {
            Init();
        }

        if( m_refreshWhen == RefreshPoints.Awake )
        {
            CheckContextAndRefresh();
        }
    }

    void Start()
    {
        if( !m_initialised )
        {
            Init();
        }

        if( m_refreshWhen == RefreshPoints.Start )
        {
            CheckContextAndRefresh();
        }
    }

    void OnEnable()
    {
        if( !m_initialised )
        {
            Init();
        }
        
        if( m_refreshWhen == RefreshPoints.OnEnable )
        {
            CheckContextAndRefresh();
        }
    }

    protected class ContextFlags
    {
        public bool iPadProPencilInUse  = false;
    }

    protected bool m_initialised;

    protected abstract void Init();
    protected abstract void Refresh( ContextFlags contextFlags );
}
