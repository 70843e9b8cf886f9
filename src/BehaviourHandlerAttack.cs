/*
 * Drives a single NPCWeapon from waypoint commands. ProcessCommand passes on only the weapon
 * command whose slot matches WeaponType, and HandleWaypointCommand_Weapon then arms the weapon
 * with a burst count, a target ID and a stay-on-target flag. Each Update, an active and ready
 * weapon runs SelectTarget to resolve a target reference and a local aim point, fires if CanFire
 * allows, and counts bursts down to OnFinishShooting. Init must run before any update. UnInit
 * restores the threat-indicator flag that Init captured.
 */
using UnityEngine;

/// <summary>
/// Handles the triggering for a single weapon
/// </summary>
public class BehaviourHandlerAttack : BehaviourHandlerBase
{
	protected bool m_bWeaponEnabled = false;
	public NPCWeapon Weapon;
	public EBHWeaponType WeaponType;

	protected AttackableObjectReference m_TargetObjRef;
	protected int m_iNumBurstsToFire;
	protected bool m_bWeaponActive;
	bool m_bUsesThreatIndicator;

	public void 	Awake()
	{
		m_Attackable = GetComponent<AttackableObject>();	
	}

	public override void Init ()
	{
		base.Init ();
		
		Weapon.Init(m_Attackable);
		m_iNumBurstsToFire = 0;
		m_bWeaponActive = false;
		// Keeps the configured threat-indicator setting, because SelectTarget and command handling
		// overwrite the weapon's flag and restore it from this copy.
		m_bUsesThreatIndicator = Weapon.UseThreatIndicator;
	}
	
	public override void UnInit ()
	{
		// restore org setting overridden by designers
		Weapon.UseThreatIndicator = m_bUsesThreatIndicator;
	}
	
	public bool WeaponActive
	{
		get {return m_bWeaponActive;}
	}
	
	
	protected Vector3 m_vAttackPosOnTarget = Vector3.zero;	
	protected virtual void SelectTarget()
	{
		
		if(m_Attackable.GetStayOnTargetAttack() && AttackableObjectManager.GetActiveObjectCountWithID(m_Attackable.TargetID) == 0)
			m_Attackable.SetStayOnTargetAttack(false);
		
		if(m_Attackable.TargetID != string.Empty)
		{	
			// A new target is picked only when there is no reference, the reference is invalid, or
			// the attackable reports a changed target. Otherwise the same target is kept from
			// frame to frame.
			if(m_TargetObjRef == null || 
				!m_TargetObjRef.IsValid() || 
				m_Attackable.TargetHasChanged())
			{
				// If no object carries the ID, a non-friendly falls back to the player, while a
				// friendly keeps whatever reference it already had.
				AttackableObjectReference randTargetObjRef = AttackableObjectManager.GetRandomObjectRefWithID(m_Attackable.TargetID);
				
				// pick a new target
				if(randTargetObjRef != null)
				{
					m_TargetObjRef = randTargetObjRef;					
					Weapon.UseThreatIndicator = false;
				}
				else if(m_Attackable.IsFriendly() == false)
				{
					m_TargetObjRef = Game.GetInstance().GetPlayer().Ref;
					Weapon.UseThreatIndicator = m_bUsesThreatIndicator;
				}
			}
		}
		else if(m_Attackable.IsFriendly() == false)
		{
			m_TargetObjRef = Game.GetInstance().GetPlayer().Ref;
			Weapon.UseThreatIndicator = m_bUsesThreatIndicator;
		}
		else
		{
			//we don't want friendlies wasting their thread on checking the target, we can just force it to false
			Weapon.UseThreatIndicator = false;
		}
		// The aim point is refreshed only for a valid target, so an invalid one leaves the
		// previous point in place.
		if( m_TargetObjRef != null && m_TargetObjRef.IsValid() )
		{
			m_vAttackPosOnTarget = m_TargetObjRef.Attackable.GetLocalTargetPoint();
		}
	}
	
	protected override void Update ()
	{
		base.Update ();

		Update_Attacking();
	}

	protected virtual void Update_Attacking()
	{
		// Targets are chosen only while the weapon is active and ready, not every frame.
		if(m_bWeaponActive && Weapon.IsReady())
		{
			SelectTarget();
			if(Weapon.CanFire(m_TargetObjRef, m_vAttackPosOnTarget))
			{
				Weapon.Fire();
				
				// fire finite number of bursts
				if(m_iNumBurstsToFire > 0)
				{
					m_iNumBurstsToFire--;
					
					if(m_iNumBurstsToFire == 0)
					{
						OnFinishShooting();
					}
				}
			}
		}
	}
	
	public override void ProcessCommand (WaypointCommand waypComm)
	{
		base.ProcessCommand (waypComm);

		switch(waypComm.eWaypointCommand)
		{
			case EWPCommand.PrimaryWeapon:
			case EWPCommand.SecondaryWeapon:
			case EWPCommand.TertiaryWeapon:
			case EWPCommand.QuaternaryWeapon:
				// Each handler owns one slot, so a weapon command for a different slot is ignored
				// here and left to the handler of that slot.
				if( (WeaponType == EBHWeaponType.Primary && waypComm.eWaypointCommand == EWPCommand.PrimaryWeapon ) ||
					(WeaponType == EBHWeaponType.Secondary && waypComm.eWaypointCommand == EWPCommand.SecondaryWeapon) ||
					(WeaponType == EBHWeaponType.Tertiary && waypComm.eWaypointCommand == EWPCommand.TertiaryWeapon) ||
					(WeaponType == EBHWeaponType.Quaternary && waypComm.eWaypointCommand == EWPCommand.QuaternaryWeapon) )
				{
					HandleWaypointCommand_Weapon(waypComm);
				}
				break;
		}
	}
	
	protected virtual void HandleWaypointCommand_Weapon (WaypointCommand waypComm)
	{
		// Any nonzero parameter arms the weapon. A fraction is rounded, so 2.6 gives 3 bursts, and
		// a negative count never reaches zero and keeps firing.
		if(waypComm.fCommandParam == 0)		// stop attacking
		{
			m_iNumBurstsToFire = 0;
			OnFinishShooting();
		}
		else
		{
			m_bWeaponActive = true;
			m_iNumBurstsToFire = Mathf.RoundToInt(waypComm.fCommandParam);
			m_Attackable.TargetID = waypComm.sTargetIDParam;
			
			//allow override of unlimited attacking on target dying
			m_Attackable.SetStayOnTargetAttack(waypComm.bCommandObjParam2);
			
			// Taken together, the check means only a non-friendly with an empty target ID keeps
			// its configured indicator, since that case aims at the player.
			if(m_Attackable.IsFriendly() || (m_Attackable.IsFriendly() == false && m_Attackable.TargetID != string.Empty))
			{
				//we don't want friendlies wasting their thread on checking the target, we can just force it to false
				Weapon.UseThreatIndicator = false;
			}
			else
			{
				Weapon.UseThreatIndicator = m_bUsesThreatIndicator;
			}
		}
	}
	
	/// <summary>
	/// Only clears the active flag and leaves the burst count as it is.
	/// </summary>
	protected virtual void OnFinishShooting()
	{
		m_bWeaponActive = false;
	}
	
}
