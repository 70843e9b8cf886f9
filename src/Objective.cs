/*
 * Base behaviour for level objectives. Awake registers the objective with the ObjectiveManager
 * singleton and disables the component, so Unity skips Update until BeginObjective marks it
 * Active. Subclasses end through ObjectiveEnded, which stores the final state, disables the
 * component again, deactivates any HUD element and passes a failure text ID to the level manager.
 * The remaining virtual hooks do nothing, or return null or 0, by default.
 */
using UnityEngine;

public enum EObjectiveState
{
	Idle,
	Active,
	Success,
	Failure
}


public class Objective : MonoBehaviour
{
	public Sprite m_Icon;
	public string m_FailureTextID;
	protected EObjectiveState m_eState;
	protected HUDObjective m_HUDObjective;

	protected static TalroLor s_Log = TalroLor.Create("Objectives");
	
    public virtual void Awake()
	{
		m_eState = EObjectiveState.Idle;
		ObjectiveManager.GetInstance().RegisterObjective(this);
		
		enabled = false;
	}
	
	public virtual void BeginObjective()
	{
		m_eState = EObjectiveState.Active;
		enabled = true;
	}

	public virtual void EndObjective()
	{
	}

	public virtual void Reset()
	{
	}

	public virtual object CheckpointSave()
	{
		return null;
	}

	public virtual void CheckpointLoad(object data)
	{

	}

	public virtual void ApplyReviveBodge(object data)
	{
	}

	public virtual void OnAttackableObjectEvent(EObjectiveAttackableEvent evt, AttackableObject atk, float damage=0)
	{
	}


	/// <summary>
	/// Subclasses call this in BeginObjective before refreshing, because their HUD casts assume
	/// m_HUDObjective is already set.
	/// </summary>
	protected void GetHUDObjective(EHUDObjectiveLayout eLayout)
	{
		m_HUDObjective = Game.GetInstance().GetHUD().AddObjective(eLayout);
		m_HUDObjective.SetIcon(m_Icon);
	}

    public void ObjectiveEnded(EObjectiveState eState)
	{
		m_eState = eState;
		enabled = false;	

		// Unity's bool conversion skips objectives that never created a HUD element, or whose
		// element has been destroyed.
		if(m_HUDObjective)
		{
			m_HUDObjective.Deactivate(m_eState == EObjectiveState.Success);
		}
		
		if(m_eState == EObjectiveState.Failure)
		{
			Game.GetInstance().GetLevelManager().ObjectiveFailed(m_FailureTextID);
		}
	}

	public bool IsActive()
	{
		return (m_eState == EObjectiveState.Active);
	}

	public bool IsFailed()
	{
		return (m_eState == EObjectiveState.Failure);
	}

	public bool IsIdle()
	{
		return (m_eState == EObjectiveState.Idle);
	}

	public bool IsSucceeded()
	{
		return (m_eState == EObjectiveState.Success);
	}

	public EObjectiveState GetState()
	{
		return m_eState;
	}

	void OnDrawGizmos()
	{

	}

	public virtual string GetGoalString()
	{
		return null;
	}

	public virtual string GetProgressString()
	{
		return null;
	}
	
	public virtual int GetProgressPercentage()
	{
		return 0;
	}
}
