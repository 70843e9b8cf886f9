/*
 * Passes waypoint commands to one weapon slot until FlagAsDestroyed is called. A matching weapon
 * command goes to the missile launcher if one is set, otherwise to the generic attack handler.
 * FlagAsDestroyed cancels the launcher or disables the handler, and Init enables the handler
 * again.
 */
using UnityEngine;

public class BehaviourHandlerDestructibleWeapon : BehaviourHandlerBase
{
	[SerializeField]
	EBHWeaponType WeaponType;

	[SerializeField]
	AttackableDestructibleBodyPart m_bodyPart;

	[SerializeField]
	NPCMissileLauncher m_missileLauncher;

	[SerializeField]
	BehaviourHandlerAttack m_genericWeapon;

	bool m_destroyed;

	[SerializeField]
	int m_bodyPartID = 1;

	
	public override void Init ()
	{
		base.Init ();
		
		m_destroyed = false;
		
		if( null != m_genericWeapon )
		{
			m_genericWeapon.enabled = true;
		}
	}
	
	public override void ProcessCommand (WaypointCommand wpComm)
	{
		// Once destroyed, every command is ignored, Pause included.
		if(!m_destroyed)
		{
			base.ProcessCommand (wpComm);

			if((wpComm.eWaypointCommand == EWPCommand.PrimaryWeapon && WeaponType == EBHWeaponType.Primary) ||
				(wpComm.eWaypointCommand == EWPCommand.SecondaryWeapon && WeaponType == EBHWeaponType.Secondary) ||
				(wpComm.eWaypointCommand == EWPCommand.TertiaryWeapon && WeaponType == EBHWeaponType.Tertiary) ||
				(wpComm.eWaypointCommand == EWPCommand.QuaternaryWeapon && WeaponType == EBHWeaponType.Quaternary))
			{
				if( null != m_missileLauncher )
				{
					// The launcher receives the rounded parameter as its attack count.
					m_missileLauncher.SetAttackTimes( Mathf.RoundToInt(wpComm.fCommandParam) );
				}
				else if( null != m_genericWeapon )
				{
					m_genericWeapon.ProcessCommand(wpComm);
				}
				
			}
			else if (wpComm.eWaypointCommand == EWPCommand.ToggleDestructibleBodyPart && wpComm.fCommandParam == m_bodyPartID)
			{
				// Here the parameter is a body part ID, so with the default ID of 1 only a
				// parameter of 1 reaches this part.
				m_bodyPart.EnableDamage(wpComm.bCommandObjParam);
			}
		}
	} 
	
	public void FlagAsDestroyed()
	{
		m_destroyed = true;
		
		if( null != m_missileLauncher )
		{
			m_missileLauncher.CancelAttack();
		}
		else if( null != m_genericWeapon )
		{
			m_genericWeapon.enabled = false;
		}
	}
}
