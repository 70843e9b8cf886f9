/*
 * Moves the player along a game spline. Each speed level maps to an Animator WalkSpeed value and a
 * playback rate, and both are eased toward on each step. Meanwhile the transform yaws toward a
 * point 5 units ahead and its height snaps to the spline. Process applies a changed target speed,
 * then runs the move-on, movement and shoot-wait updates. Leaving Pause is deferred until all
 * touches are lost and the player's unpause delay passes, and stop times are reported to
 * ScoreData.
 */
using System;
using UnityEngine;

public class PlayerMovement
{
	private Player m_Player;

	private Animator m_Animator;

	private Transform m_MainTransform;

	private const float c_fSteeringTargetDistFowards = 5f;

	private float m_fCurWalkSpeed;

	private float m_fTargetWalkSpeed;

	private EPlayerMovementSpeed m_Speed = EPlayerMovementSpeed.Pause;

	/// <summary>
	/// Starts different from m_Speed, so the first Process call switches from Pause to Walk.
	/// </summary>
	private EPlayerMovementSpeed m_TargetSpeed = EPlayerMovementSpeed.Walk;

	private EPlayerMovementSpeed m_PrevSpeed = EPlayerMovementSpeed.Pause;

	/// <summary>
	/// Speed waiting to be applied once a pause ends; Pause here means none is pending.
	/// </summary>
	private EPlayerMovementSpeed m_DelayTargetSpeed = EPlayerMovementSpeed.Pause;

	private bool m_bPreparingMoveOn;

	private float m_fCurAnimSpeed = 1f;

	private float m_fTargetAnimSpeed = 1f;

	private float m_fDirectionMultiplier = 1f;

	private float m_fDelayTargetSpeedEnableTimer = 0.25f;

	private bool m_bWaitingToStopShootingToResumeSpeed;

	private float m_timeStandingStill;

	private bool m_standingStillTimerEnabled;

	public PlayerMovement(Player plr)
	{
		this.m_Player = plr;
		this.m_MainTransform = plr.GetTransform();
		this.m_Animator = plr.GetAnimator();
	}

	public void RequestSpeed(EPlayerMovementSpeed eSpd)
	{
		// While paused, a move request is held back for UpdateMoveOn instead of taking effect;
		// clearing m_bPreparingMoveOn restarts that wait.
		if (this.m_Speed == EPlayerMovementSpeed.Pause && eSpd != EPlayerMovementSpeed.Pause)
		{
			this.m_bPreparingMoveOn = false;
			this.m_DelayTargetSpeed = eSpd;
		}
		else
		{
			this.m_bPreparingMoveOn = false;
			this.m_TargetSpeed = eSpd;
		}
		if (eSpd != EPlayerMovementSpeed.Pause && this.m_standingStillTimerEnabled)
		{
			ScoreData.GetInstance().AddPlayerActualStopTime(this.m_timeStandingStill);
			this.m_standingStillTimerEnabled = false;
		}
	}

	public void SetDirection(float dir)
	{
		this.m_fDirectionMultiplier = dir;
	}

	/// <summary>
	/// Maps a speed to the WalkSpeed blend value: Pause 0, Slow and Walk 0.5, Run and Sprint 1, any
	/// other value 3.
	/// </summary>
	protected float GetWalkSpeedValue(EPlayerMovementSpeed eSpd)
	{
		if (eSpd != EPlayerMovementSpeed.Pause)
		{
			if (eSpd == EPlayerMovementSpeed.Slow)
			{
				return 0.5f;
			}
			if (eSpd != EPlayerMovementSpeed.Walk)
			{
				if (eSpd != EPlayerMovementSpeed.Run)
				{
					if (eSpd != EPlayerMovementSpeed.Sprint)
					{
						return 3f;
					}
					return 1f;
				}
				else
				{
					return 1f;
				}
			}
			else
			{
				return 0.5f;
			}
		}
		return 0f;
	}

	/// <summary>
	/// Maps a speed to Animator playback rate: Slow 0.5, Walk 0.75, Run 1, Sprint 1.5, any other 3;
	/// Pause keeps 1 so the Animator is not frozen.
	/// </summary>
	protected float GetAnimSpeedValue(EPlayerMovementSpeed eSpd)
	{
		if (eSpd != EPlayerMovementSpeed.Pause)
		{
			if (eSpd == EPlayerMovementSpeed.Slow)
			{
				return 0.5f;
			}
			if (eSpd != EPlayerMovementSpeed.Walk)
			{
				if (eSpd != EPlayerMovementSpeed.Run)
				{
					if (eSpd != EPlayerMovementSpeed.Sprint)
					{
						return 3f;
					}
					return 1.5f;
				}
				else
				{
					return 1f;
				}
			}
			else
			{
				return 0.75f;
			}
		}
		return 1f;
	}

	public bool IsMovingQuickly()
	{
		return this.m_Speed > EPlayerMovementSpeed.Walk && this.m_Speed != EPlayerMovementSpeed.Pause;
	}

	public void Process(float fTimeStep)
	{
		if (this.m_TargetSpeed != this.m_Speed)
		{
			// Unpause never becomes m_Speed; it is replaced by the last moving speed, so Run
			// before a pause resumes as Run.
			if (this.m_TargetSpeed == EPlayerMovementSpeed.Unpause)
			{
				this.m_TargetSpeed = this.m_PrevSpeed;
			}
			this.m_Speed = this.m_TargetSpeed;
			this.m_fTargetWalkSpeed = this.GetWalkSpeedValue(this.m_Speed);
			this.m_fTargetAnimSpeed = this.GetAnimSpeedValue(this.m_Speed);
			if (this.m_Speed != EPlayerMovementSpeed.Pause)
			{
				this.m_PrevSpeed = this.m_Speed;
			}
		}
		// A target set by UpdateMoveOn here is only applied at the top of the next Process call.
		this.UpdateMoveOn(fTimeStep);
		this.UpdateMovement(fTimeStep);
		this.UpdateWaitingForStopShootingToMove();
		if (this.m_standingStillTimerEnabled && this.m_Speed == EPlayerMovementSpeed.Pause)
		{
			this.m_timeStandingStill += fTimeStep;
		}
	}

	private void UpdateMoveOn(float fTimeStep)
	{
		if (this.m_Player.IsDead())
		{
			return;
		}
		if (!this.m_bPreparingMoveOn)
		{
			if (this.m_DelayTargetSpeed != EPlayerMovementSpeed.Pause && this.m_Speed == EPlayerMovementSpeed.Pause && this.m_Player.InputController.AllTouchesLost)
			{
				this.m_bPreparingMoveOn = true;
				this.m_fDelayTargetSpeedEnableTimer = 0f;
			}
		}
		else if (this.m_fDelayTargetSpeedEnableTimer < this.m_Player.m_UnPauseDelay)
		{
			// Counts up to the player's m_UnPauseDelay; for example, a 0.5 delay at 0.02 steps
			// takes 25 calls before the deferred speed becomes the target.
			this.m_fDelayTargetSpeedEnableTimer += fTimeStep;
			if (this.m_fDelayTargetSpeedEnableTimer >= this.m_Player.m_UnPauseDelay)
			{
				this.m_TargetSpeed = this.m_DelayTargetSpeed;
				this.m_DelayTargetSpeed = EPlayerMovementSpeed.Pause;
				this.m_bPreparingMoveOn = false;
			}
		}
	}

	private void UpdateMovement(float fTimeStep)
	{
		if (this.m_Player.IsDead())
		{
			return;
		}
		if (this.m_Player.GetState() == Player.EPlayerState.Melee)
		{
			return;
		}
		GameSpline spline = this.m_Player.GetSpline();
		float splineDistance = this.m_Player.GetSplineTracker().GetDistance();
		GameSplineSample steeringTarget = spline.SampleAtDistance(splineDistance + c_fSteeringTargetDistFowards);
		Debug.DrawLine(this.m_MainTransform.position, steeringTarget.vPos, Color.cyan);
		this.SteerTowards(steeringTarget.vPos, fTimeStep);
		// Eases toward the targets at rate 1.5 per second: at a 0.02 step each call closes 3% of
		// the remaining gap.
		this.m_fCurWalkSpeed = Mathf.Lerp(this.m_fCurWalkSpeed, this.m_fTargetWalkSpeed, fTimeStep * 1.5f);
		this.m_fCurAnimSpeed = Mathf.Lerp(this.m_fCurAnimSpeed, this.m_fTargetAnimSpeed, fTimeStep * 1.5f);
		// Stopping is immediate rather than eased, and it resets playback to the Pause rate of 1.
		if (this.m_fTargetWalkSpeed == 0f)
		{
			this.m_fCurAnimSpeed = this.m_fTargetAnimSpeed;
			this.m_fCurWalkSpeed = this.m_fTargetWalkSpeed;
		}
		this.m_Animator.speed = this.m_fCurAnimSpeed;
		this.m_Animator.SetFloat("WalkSpeed", this.m_fDirectionMultiplier * this.m_fCurWalkSpeed);
		Vector3 position = this.m_MainTransform.position;
		GameSplineSample currentSample = spline.SampleAtDistance(splineDistance);
		// Only height follows the spline at the current distance; x and z are left as they are.
		position.y = currentSample.vPos.y;
		this.m_MainTransform.position = position;
	}

	private void SteerTowards(Vector3 vTarget, float fTimeStep)
	{
		Vector3 forward = this.m_MainTransform.forward;
		Vector3 toTarget = vTarget - this.m_MainTransform.position;
		toTarget.Normalize();
		float angleToTarget = PTMath.XZAngleBetweenVectors(forward, toTarget * this.m_fDirectionMultiplier);
		// Squaring with the sign kept softens small corrections: -22.5 degrees gives scale 0.25,
		// or 62.5 degrees per second, while 45 or more turns at the full 250.
		float turnFraction = Mathf.Clamp(-angleToTarget / 45f, -1f, 1f);
		float turnScale = turnFraction * Mathf.Abs(turnFraction);
		float yawStep = 250f * turnScale * fTimeStep;
		this.m_MainTransform.Rotate(new Vector3(0f, yawStep, 0f));
	}

	public void OnDeath()
	{
		// Both set to Pause, so Process has no pending change to apply.
		this.m_Speed = this.m_TargetSpeed = EPlayerMovementSpeed.Pause;
		this.m_fCurAnimSpeed = 1f;
		this.m_Animator.speed = this.m_fCurAnimSpeed;
		this.m_Animator.SetTrigger("Dead");
	}

	public void PlaceOnSpline(int iStartPoint)
	{
		GameSpline spline = this.m_Player.GetSpline();
		int index = spline.ControlPointToRealPoint(iStartPoint);
		GameSplineSample startSample = spline.SampleAtPoint(index);
		startSample.vDir.y = 0f;
		startSample.vDir.Normalize();
		this.m_MainTransform.position = startSample.vPos;
		this.m_MainTransform.LookAt(startSample.vPos + startSample.vDir);
	}

	public void SetWaitingToStopShootingToResumeSpeed()
	{
		this.m_bWaitingToStopShootingToResumeSpeed = true;
	}

	private void UpdateWaitingForStopShootingToMove()
	{
		// Unpause goes through RequestSpeed, so if the player is still paused it waits out the
		// move-on delay like any other resume.
		if (this.m_bWaitingToStopShootingToResumeSpeed && PlayerWeaponControl.GetInstance().State == WeaponControlState.Idle)
		{
			this.RequestSpeed(EPlayerMovementSpeed.Unpause);
			this.m_bWaitingToStopShootingToResumeSpeed = false;
		}
	}

	public void SetTimeExpectedToStandStill(float timeExpectedToStandStill)
	{
		// Reports the expected stop time now and restarts the timer; the actual time is reported
		// by the next move request.
		ScoreData.GetInstance().AddPlayerExpectedStopTime(timeExpectedToStandStill);
		this.m_timeStandingStill = 0f;
		this.m_standingStillTimerEnabled = true;
	}
}
