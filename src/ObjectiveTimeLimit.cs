/*
 * Runs a countdown objective that can be linked to another objective. In StayingAlive mode, the
 * timer running out fails it, and success of the linked objective succeeds it. In TimedObjective
 * mode, running out ends the linked objective and succeeds unless that objective then reports
 * failure, optionally finishing the level. While active, a failed linked objective fails this one
 * at any time, and checkpoints store the remaining time, which a revive tops up.
 */
using UnityEngine;

public enum ETimeLimitType
{
	StayingAlive,
	TimedObjective,
}

public class ObjectiveTimeLimit : Objective
{
	public ETimeLimitType m_TimerType;
	public Objective m_TimedObjective;
	public bool m_EndMission;

	public string m_MessageTextID = string.Empty;
	public float m_TimeInSeconds = 30;
	private float m_fTimer;

	private class CheckpointData
	{
		public EObjectiveState eState;
		public float fTimer;
	}
	
	/// <summary>
	/// Fraction of the full limit added back on revive.
	/// </summary>
	const float k_fBonusTimePercentageForRevive = 0.3f;

	public override void Awake()
	{
		base.Awake();
		// The countdown starts full, and BeginObjective never resets it, so a value restored by
		// CheckpointLoad survives the restart.
		m_fTimer = m_TimeInSeconds;
	}

	public override void BeginObjective()
	{
		// The linked objective is started first, and only if it is idle, so one that is already
		// running is not restarted.
		if (m_TimedObjective != null && m_TimedObjective.IsIdle() == true)
		{
			m_TimedObjective.BeginObjective();
		}
		base.BeginObjective();

		GetHUDObjective(EHUDObjectiveLayout.Timer);
		HUDObjectiveTimer obj = m_HUDObjective as HUDObjectiveTimer;
		obj.Init(m_MessageTextID);
		RefreshHUD();
	}

	public override void EndObjective()
	{
		base.EndObjective();

		// Ending while still active counts as success, as if the time had been survived.
		if (m_eState == EObjectiveState.Active)
		{
			ObjectiveEnded(EObjectiveState.Success);
			RefreshHUD();
		}
	}
		
	private void Update()
	{
		// The timer counts down only while the objective is active, and never goes below zero.
		if (m_eState == EObjectiveState.Active)
		{
			m_fTimer = Mathf.Max(0.0f, m_fTimer - Time.deltaTime);
		}

		if (m_eState == EObjectiveState.Active)
		{
			RefreshHUD();

			if (m_fTimer <= 0.0f)
			{
				bool bIsObjectiveFailed = false;
				if (m_TimedObjective != null)
				{
					if (m_TimedObjective.IsActive() == true)
					{
						// At expiry the linked objective is ended, and its resulting state decides
						// the outcome.
						m_TimedObjective.EndObjective();
						bIsObjectiveFailed = m_TimedObjective.IsFailed();
					}
				}

				if (m_TimerType == ETimeLimitType.StayingAlive || bIsObjectiveFailed == true)
				{
					ObjectiveEnded(EObjectiveState.Failure);
				}
				else
				{
					ObjectiveEnded(EObjectiveState.Success);

					if (m_EndMission == true)
					{
						Game.GetInstance().GetLevelManager().LevelSucceeded();
					}
				}
			}
		}

		// Checked after the timer block, which may already have ended this objective this frame.
		if (m_eState == EObjectiveState.Active && m_TimedObjective != null)
		{
			if (m_TimedObjective.IsFailed() == true)
			{
				ObjectiveEnded(EObjectiveState.Failure);
			}
			if (m_TimerType == ETimeLimitType.StayingAlive && m_TimedObjective.IsSucceeded() == true)
			{
				ObjectiveEnded(EObjectiveState.Success);
			}
		}
	}

	private void RefreshHUD()
	{
		HUDObjectiveTimer obj = m_HUDObjective as HUDObjectiveTimer;
		obj.Refresh(m_fTimer);
	}

	public override void ApplyReviveBodge(object _data)
	{
		CheckpointData checkpointData = (CheckpointData)_data;
		if (m_eState == EObjectiveState.Active || m_eState == EObjectiveState.Failure)
		{
			// Example: a 30 s limit with 5 s saved gets 5 + 9 = 14 s, and the result is capped at
			// the full limit.
			checkpointData.fTimer = Mathf.Min(checkpointData.fTimer + m_TimeInSeconds * k_fBonusTimePercentageForRevive, m_TimeInSeconds);
		}
	}

	public override object CheckpointSave()
	{
		CheckpointData checkpointData = new CheckpointData();
		
		checkpointData.fTimer = m_fTimer;
		checkpointData.eState = m_eState;
		
		return checkpointData;
	}
	
	public override void CheckpointLoad(object _data)
	{
		CheckpointData checkpointData = (CheckpointData)_data;

		m_eState = checkpointData.eState;
		m_fTimer = checkpointData.fTimer;

		if (m_eState == EObjectiveState.Active)
		{
			BeginObjective();
			RefreshHUD();
		}
	}

	public override string GetGoalString()
	{
		return GameText.Get(m_MessageTextID);
	}

	public override int GetProgressPercentage()
	{
		// Remaining time as a whole percentage, e.g. 12 s left of 30 s gives 40.
		int iPercentage = (int)((m_fTimer/m_TimeInSeconds) * 100);
		return iPercentage;
	}
}
