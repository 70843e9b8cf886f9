/*
 * Subscribes to the secondary weapon of the parent's attackable object, treated as an
 * AttackableSmallHumanoid, and waits for it to fire. It then passes the projectile to the parent
 * ArtilleryShellTutorial and succeeds. A shot that arrives with a null projectile fails the stage.
 * With no attackable object, nothing is subscribed and the stage keeps waiting.
 */
using UnityEngine;

public class GrenadeTutorial_FindProjectile : PTTutorialStage
{
	Projectile m_projectile;
	bool m_bProjectileShot;

	#region PTTutorialStage implementation
	public override void OnEnter ()
	{
		base.OnEnter ();
		
		if(null != ((FB_BaseTutorial)m_parentTutorial).AttackableObject)
		{
			((AttackableSmallHumanoid)((FB_BaseTutorial)m_parentTutorial).AttackableObject).SecondaryWeapon.OnProjectileShot += OnShootShell;
		}
		
		m_bProjectileShot = false;
	}
	
	public override bool Process (float fTimeStep)
	{	
		if(m_bProjectileShot && null != m_projectile)
		{
			((ArtilleryShellTutorial)m_parentTutorial).Projectile = m_projectile;
			OnSucceeded();
		}
		else if(m_bProjectileShot)
		{
			OnFailed();
		}

		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
	}
	#endregion
	private void OnShootShell(Projectile artilleryShell)
	{
		m_bProjectileShot = true;
		m_projectile = artilleryShell;
	}
}
