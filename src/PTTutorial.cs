/*
 * Drives a tutorial as a chain of PTTutorialStage objects. Show registers it as the game's active
 * tutorial and enters the first stage. Update then calls Process each frame while the tutorial is
 * active; Process polls the current stage and, once it completes, moves to its success or failure
 * stage, or finishes when that link is null. OnAbort hides the current stage and runs an optional
 * abort stage chain. OnRestart does the same but sets m_restartAfterFinish, so OnCompleted calls
 * Show again instead of clearing the active tutorial.
 */
using UnityEngine;


public abstract class PTTutorial : MonoBehaviour
{
    [SerializeField]
    private PTTutorialStage m_firstTutorialStage;

    [SerializeField]
    private PTTutorialStage m_abortTutorialStage;

    protected bool          m_tutorialActive;
    protected bool          m_abortFlowActive;
    protected bool          m_restartAfterFinish;
    protected PTTutorialStage m_currentTutorialStage;

    public virtual void Show()
    {
        Game.GetInstance().SetActiveTutorial( this );

        m_tutorialActive    = true;
        m_abortFlowActive   = false;
        m_firstTutorialStage.SetTutorial( this );
        EnterStage( m_firstTutorialStage );
    }

    public virtual void OnCompleted()
    { 
        // The flag is cleared before calling Show, so the restart happens once and the next
        // completion really finishes.
        if( m_restartAfterFinish )
        {
            m_restartAfterFinish = false;
            Show();
        }
        else
        {
            Game.GetInstance().SetActiveTutorial( null );
            m_tutorialActive  = false;
        }
    }

    public virtual void OnRestart()
    {
        if( !m_abortFlowActive )
        {
            HideCurrentStage();
        }
        AbortAndRestart();
    }

    public virtual void OnAbort()
    {
        if( !m_abortFlowActive )
        {
            HideCurrentStage();
        }
        // A second abort during the abort flow does nothing; with no abort stage the tutorial
        // completes at once, which still honours a pending restart.
        if( m_abortTutorialStage != null )
        {
            if(m_abortFlowActive)
            {
            }
            else
            {
                // flow hasn't started so start it
                m_abortFlowActive   = true;
                EnterStage( m_abortTutorialStage );
            }
        }
        else
        {
            OnCompleted();  //  No abort sequence so finish
        }
    }

    public virtual void Process(float fTimestep)
    {
        
        // m_currentTutorialStage is set only by EnterStage, so Process requires Show to have run
        // first.
        if(m_currentTutorialStage.Process(fTimestep))
        {
            if(m_currentTutorialStage.GetResult())
            {
                // SUCCESS
                m_currentTutorialStage.OnExit();
                // OnExit runs before the next stage is looked up and entered, so the old stage is
                // closed before the new one opens.
                if(null == m_currentTutorialStage.GetOnSuccessTutorialStage())
                {
                    OnCompleted();
                    return;
                }
                else
                {
                    EnterStage(m_currentTutorialStage.GetOnSuccessTutorialStage());
                }
            }
            else
            {
                // FAILED
                m_currentTutorialStage.OnExit();
                if(null == m_currentTutorialStage.GetOnFailureTutorialStage())
                {
                    OnCompleted();
                    return;
                }
                else
                {
                    EnterStage(m_currentTutorialStage.GetOnFailureTutorialStage());
                }
            }
        }

    }

    private void AbortAndRestart()
    {
        m_restartAfterFinish = true;
        OnAbort();
    }

    private void EnterStage(PTTutorialStage stageToEnter)
    {
        m_currentTutorialStage = stageToEnter;
        // The stage gets its parent reference before OnEnter, so OnEnter can already reach the
        // tutorial.
        AssignTutorialToTutorialStage(stageToEnter);
        stageToEnter.OnEnter();
    }

    private void Update()
    {
        if( m_tutorialActive )
        {
            // Time.deltaTime is scaled time, so tutorial stages stall while Time.timeScale is
            // zero.
            Process(Time.deltaTime);
        }
    }

    protected virtual void HideCurrentStage()
    {
        if (null != m_currentTutorialStage)
        {
            m_currentTutorialStage.OnExit();
            m_currentTutorialStage.Hide();
        }
    }
    void AssignTutorialToTutorialStage(PTTutorialStage tutorialStage)
    {
        tutorialStage.SetTutorial(this);
    }


}
