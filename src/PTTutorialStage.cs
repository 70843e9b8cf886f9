/*
 * A base stage for PTTutorial. Subclasses call OnSucceeded or OnFailed to mark completion; the
 * base Process returns that completion flag. The tutorial then reads GetResult and follows
 * StageOnSuccess or StageOnFailure. OnEnter clears both flags, so a stage can be entered again.
 */
using UnityEngine;


public class PTTutorialStage : MonoBehaviour {

    [HideInInspector]
    public PTTutorialStage StageOnSuccess;

    [HideInInspector]
    public PTTutorialStage StageOnFailure;

    protected PTTutorial    m_parentTutorial;

    bool m_stageCompleted;
    bool m_stageSuccessful;

    public bool ShowOnStageSuccessField = true;
    public bool ShowOnStageFailedField  = true;

    public virtual void OnEnter()
    {
        m_stageCompleted = false;
        m_stageSuccessful = false;
    }

    /// <summary>
    /// Overrides should return true only once the stage is finished; the tutorial reads GetResult
    /// only after a true return.
    /// </summary>
    public virtual bool Process(float fTimeStep)
    {
        return GetStageIsCompleted();
    }

    public virtual void OnExit()
    {

    }

    protected virtual void OnSucceeded()
    {
        m_stageCompleted    = true;
        m_stageSuccessful   = true;
    }

    protected virtual void OnFailed()
    {
        m_stageCompleted    = true;
        m_stageSuccessful   = false;
    }

    public virtual bool GetResult()
    {
        return m_stageSuccessful;
    }

    public virtual void Hide()   {   }

    protected bool GetStageIsCompleted()
    {
        return m_stageCompleted;
    }
    public void SetTutorial(PTTutorial tutorial)
    {
        m_parentTutorial = tutorial;
    }

    public PTTutorialStage GetOnSuccessTutorialStage()
    {
        return StageOnSuccess;
    }

    public PTTutorialStage GetOnFailureTutorialStage()
    {
        return StageOnFailure;
    }


}
