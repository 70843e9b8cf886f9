/*
 * Waypoint movement that adds a take-off and landing hover mode, toggled by Jump commands.
 * Take-off records the ground position, halts movement and sets the "FlyOff" trigger. From then
 * on, each frame places the NPC above that point by the Animator's "Height" value times
 * m_hoverHeight. Landing sets the "Land" trigger. The callbacks OnAnimationReachedHover and
 * OnAnimationLanded finish the hover and report the Jump command as done to the sequencer.
 */
using UnityEngine;
using System.Collections;

public class BehaviourHandlerMovementFelfurion : BehaviourHandlerWaypointMovement {

	[SerializeField]
	private bool m_moveOnLanding;

	private Animator m_animator;

	private bool m_hovering = false;

	[SerializeField]
	private float m_hoverHeight = 2f;
	private Vector3 m_lastGroundPosition = Vector3.zero;

	public override void Init ()
	{
		base.Init ();

		m_animator = GetComponent<Animator>();

		this.SetIgnoreYInDirectionOrentation(true);
	}

	protected override void Update_Movement ()
	{
		base.Update_Movement ();

		float jumpVal = m_animator.GetFloat ("Height");

		if( m_hovering )
		{
			// Overrides whatever position the base movement produced this frame. Example: Height
			// 0.5 with m_hoverHeight 2 puts the NPC 1 unit above the recorded ground point.
			transform.position =  m_lastGroundPosition + Vector3.up * jumpVal * m_hoverHeight;
		}
	}
	
	public override void ProcessCommand(WaypointCommand waypComm)
	{
		base.ProcessCommand (waypComm);
		
		switch (waypComm.eWaypointCommand)
		{
		case EWPCommand.Jump:
			HandleWaypointCommand_ChangeHoverMode();
			break;
		}
	}
	

	/// <summary>
	/// A speed change counts as finished at once, so the sequencer can advance straight away.
	/// </summary>
	protected override void HandleWaypointCommand_SetMovementSpeed(WaypointCommand waypCom)
	{
		base.HandleWaypointCommand_SetMovementSpeed(waypCom);
		
		AttackableWaypointNPC wayPointNPC = m_Attackable as AttackableWaypointNPC;
		if (null != wayPointNPC) 
		{
			WaypointCommandSequencer sequencer = wayPointNPC.GetWaypointCommandSequencer();
			if (null != sequencer) 
			{
				sequencer.OnCurrentWaypointCommandFinished (EWPCommand.SetMovementSpeed);				
			}
		}		
	}

	/// <summary>
	/// While hovering, only the Land trigger is set here; m_hovering is cleared later in
	/// OnAnimationLanded.
	/// </summary>
	void HandleWaypointCommand_ChangeHoverMode()
	{
		if( m_hovering ) // land...
		{
			m_animator.SetTrigger("Land");
		}
		else // Hover
		{
			m_lastGroundPosition = m_Attackable.transform.position;

			SetTargetSpeedMultiplier(0f);
			m_hovering = true;
			m_animator.SetTrigger("FlyOff");

		}
	}

	/// <summary>
	/// Passing 1 also reports the Jump command as done; any other value only ends the hover.
	/// </summary>
	void OnAnimationLanded( int reportToSequencer )
	{
		m_hovering = false;
		if (m_moveOnLanding) 
		{
			SetTargetSpeedMultiplier(1);
		}

		if( reportToSequencer == 1 )
		{
			AttackableWaypointNPC wayPointNPC = m_Attackable as AttackableWaypointNPC;
			if (null != wayPointNPC) 
			{
				WaypointCommandSequencer sequencer = wayPointNPC.GetWaypointCommandSequencer();
				if (null != sequencer) 
				{
					sequencer.OnCurrentWaypointCommandFinished (EWPCommand.Jump);
				}
			}	
		}

	}

	void OnAnimationReachedHover()
	{
		AttackableWaypointNPC wayPointNPC = m_Attackable as AttackableWaypointNPC;
		if (null != wayPointNPC) 
		{
			WaypointCommandSequencer sequencer = wayPointNPC.GetWaypointCommandSequencer();
			if (null != sequencer) 
			{
				sequencer.OnCurrentWaypointCommandFinished (EWPCommand.Jump);
			}
		}
	}
	

	/// <summary>
	/// Restores full speed after the given number of seconds.
	/// </summary>
	IEnumerator DelayedSetTargetSpeed( float delay )
	{
		yield return new WaitForSeconds( delay );
		SetTargetSpeedMultiplier(1.0f);
		
		yield break;
	}
	
	/// <summary>
	/// Overridden with an empty body so the base resume behaviour does not run for this NPC.
	/// </summary>
	protected override void OnComingOutOfPause()
	{
		//do nothing...
	}

}
