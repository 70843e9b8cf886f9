/// <summary>
/// Base class for one step of a level script. Subclasses override Process, Reset and GetEditorName.
/// </summary>
public class LevelAction
{
    ////////////////////////////////////////////////
    // Virtual
    ////////////////////////////////////////////////

    /// <summary>
    ///     Processing function which runs per frame until it returns true
    /// </summary>
    /// <param name="fTimeStep">Time in seconds since last frame</param>
    /// <returns>true if it has completed processing</returns>
    protected virtual bool Process(float fTimeStep)
    {
        // By default an action finishes on the frame it first runs.
        return true;
    }

    public virtual void OnEndOfEventList()
    {
    }

    /// <summary>
    ///     Must be implemented if an action has any data that needs to be reset for the action to be played again e.g.
    /// </summary>
    protected virtual void Reset()
    {
    }

    /// <summary>
    /// Subclasses that do not override this show this marker in the editor.
    /// </summary>
    public virtual string GetEditorName()
    {
        return "!ERROR!";
    }

    /// <summary>
    ///     Process function which is to be run per frame, by the trigger
    /// </summary>
    /// <param name="fTimeStep">Time elapsed since last frame</param>
    /// <returns>True if EventAction has completed its action</returns>
    public bool InternalProcess(float fTimeStep)
    {
        bool bResult = Process(fTimeStep);
        // Any false result leaves the action in Processing, so the caller runs it again next
        // frame.
        m_State = bResult ? State.Done : State.Processing;
        return bResult;
    }

    public void InternalReset()
    {
        // The subclass resets its data first, then the state goes back to Ready.
        Reset();
        m_State = State.Ready;
    }

    public enum State
    {
        Invalid = 0,
        Ready,
        Processing,
        Done
    }

    #region member data

    public State m_State;

    #endregion

    #region constructor

    public LevelAction()
    {
        // Calls the virtual Reset from the constructor, before any subclass constructor body has
        // run.
        InternalReset();
    }

    #endregion
}
