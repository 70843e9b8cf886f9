/*
 * Captain unit that, on a Captain_SetUnitID waypoint command, pauses to play a taunt and, after a
 * delay, applies weapon and armor buffs and highlights to the objects AttackableObjectManager
 * returns for that unit ID. ProcessCommand stores the ID and starts the buff countdown. It then
 * either taunts at once when walking, or first plays the walk-to-attack clip when in an attack
 * pose. Update counts down, drives the get-up and taunt phases, and restores the saved speed and
 * movement state when the taunt ends. It also pins the flag to a tracked bone each frame the
 * animation plays, and OnKilled drops a pooled flag and strips the squad's buffs and highlights.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackableSmallHumanoidCaptain : AttackableSmallHumanoid
{
	/// <summary>
	/// Seconds between receiving the unit ID and applying buffs; ProcessCommand copies it into
	/// currentTimeDelayToBuff.
	/// </summary>
	[SerializeField] private float m_delayBuffApply = 3;

	[SerializeField] private Transform flagInCaptain;
	[SerializeField] private string FlagAttachBone = string.Empty;
	[SerializeField] private Disappearing_PoolObject flagPrefab;

	[SerializeField] private Vector3 flagPosOffset = new Vector3(0, 1, -0.45f);
	[SerializeField] private Vector3 flagRotationOffset = new Vector3(90, -90, 0);
	[SerializeField] private string BuffAudioID;

	string unitIDToProtect = string.Empty;
	List<AttackableObject> squadList = new List<AttackableObject>();
	/// <summary>
	/// Index of the tracked bone named FlagAttachBone, resolved in Init; Update reads that bone's
	/// transform to place the flag.
	/// </summary>
	int spineBoneIdx = -1;

	/// <summary>
	/// Countdown in seconds; zero means no countdown is running, and buffs are applied once when it
	/// goes below zero.
	/// </summary>
	float currentTimeDelayToBuff = 0;
	
	/// <summary>
	/// Taunt clip index, looked up by name the first time a taunt starts and cached after that.
	/// </summary>
	protected int m_iTauntAnimIdx = -1;

	bool m_bGettingUpForTaunt = false;
	bool m_bPlayingTaunt = false;

	/// <summary>
	/// Speed and movement state saved when a taunt is set up, and restored by Update when the taunt
	/// clip stops.
	/// </summary>
	float m_fSpeedMultBeforeTaunt = 1.0f;
	EMovementState m_stateBeforeTaunt = EMovementState.Holding;

	public override AttackableLockType BaseType { get { return AttackableLockType.Captain; } }

	protected override void Init()
	{
		base.Init();

		spineBoneIdx = m_Animation.FindTrackedBone(FlagAttachBone, true);
		currentTimeDelayToBuff = 0;
		flagInCaptain.gameObject.SetActive(true);
	}

	public override void ProcessCommand(WaypointCommand wpComm)
	{
		base.ProcessCommand(wpComm);
		
		if(!m_bCancelCommands)
		{
			if(wpComm.eWaypointCommand == EWPCommand.Captain_SetUnitID)
			{
				unitIDToProtect = wpComm.sCommandObjParam;

				currentTimeDelayToBuff = m_delayBuffApply;

				// Saved before branching so the taunt-end code in Update can put the multiplier
				// back.
				m_fSpeedMultBeforeTaunt = m_fSpeedMultiplier;
				if (m_Animation.CurrentIndex == m_iWalkAnimIdx)
				{
					// Zero speed stops forward movement during the taunt; Update restores the
					// saved multiplier afterwards.
					m_fSpeedMultiplier = 0;

					if (m_iTauntAnimIdx == -1)
					{
						m_iTauntAnimIdx = m_Animation.FindClip("Taunt", true);
					}

					m_Animation.Speed = 1f;
					m_Animation.Play(m_iTauntAnimIdx, false);
					PTAudio.GetInstance().Play(BuffAudioID, transform.position, false);

					m_bPlayingTaunt = true;
				}
				else if (m_Animation.CurrentIndex == m_iAttackIdleAnimIdx || m_Animation.CurrentIndex == m_iAttackAnimIdx || m_Animation.CurrentIndex == m_iSecondaryAttackAnimIdx)
				{
					// From an attack pose the captain first plays the walk-to-attack clip; Update
					// starts the taunt once that clip stops, through m_bGettingUpForTaunt.
					m_Animation.Play(m_iWalkToAttackAnimIdx, true);
					m_bGettingUpForTaunt = true;
				}

				// The state is held and a 10-second pause set while the taunt runs; Update resets
				// the pause to zero and restores the state when it ends.
				m_stateBeforeTaunt = m_eMovementState;
				m_eMovementState = EMovementState.Holding;
				m_fTimeToPause = 10f;
			}
		}
		else
		{
			// A cancelled command is consumed here: the flag is cleared so the next command is
			// handled normally.
			m_bCancelCommands = false;
		}
	}

	protected override void Update()
	{
		base.Update();

		if (!IsDead())
		{
			if (currentTimeDelayToBuff > 0)
			{
				currentTimeDelayToBuff -= Time.deltaTime;
				// Runs only on the frame the countdown crosses below zero; after that the value
				// stays negative and the check above skips it. With the default delay of 3 at 60
				// frames per second, that is about 181 frames.
				if (currentTimeDelayToBuff < 0)
				{ 
					Update_SquadMembersList();
				}
			}

			if (m_Animation.IsPlaying())
			{
				// The flag follows the bone: its position is the bone position plus the offset,
				// and its rotation is the bone orientation followed by the fixed Euler offset.
				PTKeyframeAnimBoneTranform bone = m_Animation.GetTrackedBoneTransform(spineBoneIdx);
				flagInCaptain.localPosition = bone.vPos + flagPosOffset;
				flagInCaptain.localRotation = bone.qOrient * Quaternion.Euler(flagRotationOffset);
			}

			if (m_bGettingUpForTaunt)
			{
				if (!m_Animation.IsPlaying())
				{
					m_bGettingUpForTaunt = false;
					m_bPlayingTaunt = true;

					if (m_iTauntAnimIdx == -1)
					{
						m_iTauntAnimIdx = m_Animation.FindClip("Taunt", true);
					}

					m_Animation.Speed = 1f;
					m_Animation.Play(m_iTauntAnimIdx, false);
					PTAudio.GetInstance().Play(BuffAudioID, transform.position, false);
				}
			}

			if (m_bPlayingTaunt)
			{
				if (!m_Animation.IsPlaying())
				{
					m_bPlayingTaunt = false;

					m_fSpeedMultiplier = m_fSpeedMultBeforeTaunt;
					// The walk clip restarts only if the captain was moving before the taunt; with
					// a saved multiplier of 0, the current pose is left alone.
					if (m_fSpeedMultBeforeTaunt > 0)
					{
						m_Animation.Play(m_iWalkAnimIdx, false);
					}

					m_eMovementState = m_stateBeforeTaunt;
					m_fTimeToPause = 0f;
				}
			}
		}
	}

	public override void OnKilled(AttackInfo atk)
	{
		base.OnKilled(atk);

		GameObject po = PTPoolManager.AllocFromPool(flagPrefab.gameObject, PTPoolManager.EObjectType.FX);
		po.transform.position = flagInCaptain.position;
		po.transform.rotation = flagInCaptain.rotation;
		// Impulse of 5 times a vector with a random sideways part (-0.8 to 0.8), a random vertical
		// part (-0.4 to 0.4) and a fixed -1 on world z.
		po.rigidbody.AddForce(new Vector3(Random.Range(-0.8f, 0.8f), Random.Range(-0.4f, 0.4f), -1) * 5, ForceMode.Impulse);

		flagInCaptain.gameObject.SetActive(false);

		// squadList stays empty until the buff countdown has fired, so a captain killed before
		// that removes nothing.
		if (squadList != null)
		{
			foreach (AttackableObject ao in squadList)
			{
				ao.DisableWeaponBuff();
				ao.DisableArmorBuff();
				if (Friendly)
				{
					UnitHighlightManager.GetInstance().Remove(ao.Ref, EUnitHighlightType.BuffFriendly);
				}
				else
				{
					UnitHighlightManager.GetInstance().Remove(ao.Ref, EUnitHighlightType.BuffEnemy);
				}
			}
		}
	}

	void Update_SquadMembersList()
	{
		// Without a unit ID from ProcessCommand, no buffs are applied.
		if (unitIDToProtect != string.Empty)
		{
			// The returned list replaces the stored squad, so OnKilled later reverses buffs on
			// exactly these objects; the highlight type follows the captain's side.
			squadList = AttackableObjectManager.GetActiveObjectsWithID(unitIDToProtect);
			foreach (AttackableObject ao in squadList)
			{
					ao.EnableWeaponBuff();
					ao.EnableArmorBuff();
					if (Friendly)
					{
						UnitHighlightManager.GetInstance().Add(ao.Ref, EUnitHighlightType.BuffFriendly);
					}
					else
					{
						UnitHighlightManager.GetInstance().Add(ao.Ref, EUnitHighlightType.BuffEnemy);
					}
			}
		}
	}
}
