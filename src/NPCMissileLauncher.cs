/*
 * Drives an NPC missile turret through a lock-on, turn and fire loop. Update runs the state
 * machine. Update_Internal starts a new lock cycle whenever no attack targets remain and attack
 * times are left. BeginTargetLocking and TargetAllEnemies lock onto matching live, on-screen
 * units. The next frame's EndTargetLocking turns those locks into burst targets keyed by instance
 * ID. LateUpdate then averages a facing vector and slerps the turret toward it, and once within
 * m_acceptableShootingAngle it fires each target's bursts in turn before removing it through
 * TargetNext.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NPCMissileLauncher : MonoBehaviour 
{	
	/// <summary>
	/// Only some states are entered by the shown code; Locking lasts only inside
	/// BeginTargetLocking, because TargetAllEnemies moves straight on to Locked.
	/// </summary>
	protected enum State
	{
		Idle,
		StartAttack,
		Turning,
		Recentering,
		ReTarget,
		PrepareFiring,
		Firing,
		
		//Begin_targetting
		Locking,
		Locked,
	}
	
    private const int NUM_LOCK_PRIORITIES = 5;

	public float m_lockDelay = 0.2f;
	public float m_multiLockDelay = 0.2f;
	
	public string m_unitIDLock;
	public Transform m_forwardFacingTransform;
	
	/// <summary>
	/// Vertical offsets in world units added to the launcher's y to clamp aim height in
	/// Update_Facing; they are not angles.
	/// </summary>
	public Vector2 m_xRotationBounds = new Vector2(-5f, 5f);
	public float m_trackingSpeed = 5;
	public float m_recenterSpeed = 1f;
	public float m_burstCoolDownTime = 0.1f;
	public float m_engageDelay = 0.3f;
	public bool m_preventRotation = false;
	public float m_rotRandomisation = 10f;

	public float m_launchOffset = 1f;
	public Vector3 m_barrellOffset = new Vector3(0f, 1f, 0f);
	
	public ShotLaunchData[] m_shotLaunchDataList;

	public ProjectileHomingMissile m_homingMissile;
	
	public int m_maxCharges = 20;
	
	protected float m_side = 1f;	
	protected Vector3 m_endFacingVec = Vector3.zero;
	/// <summary>
	/// Degrees; Turning switches to PrepareFiring once the turret is within this angle of the
	/// target rotation.
	/// </summary>
	public float m_acceptableShootingAngle = 10.0f;	
    public float m_shotCooldownTime = 0.1f;	

	public AttackDef AmmoDef { 	get { return m_homingMissile.AttackDef; } }
	public float EngageDelay { get { return m_engageDelay; } }

	/// <summary>
	/// Keyed by the target's GetInstanceID() string; set to null by Update_Internal when empty and
	/// recreated in AttackLockedTargets.
	/// </summary>
	protected Dictionary<string, PlayerAttackBurstTarget> m_attackTargets = new Dictionary<string, PlayerAttackBurstTarget>();
	protected List<AttackableObject> m_attackObjs = new List<AttackableObject>();
	private PlayerAttackBurstTarget m_currentTarget;
	private List<PlayerLockedTarget> m_lockedTargets = new List<PlayerLockedTarget>();
	
	private AttackableObject m_parent;
	
	private float m_shotTimer = 0.0f;	
	private int m_shotCount = 0;
	private int m_totalShots = 0;
	
	protected float m_burstCoolDown = 0.0f;	
	protected float m_rotTimer = 0f;
	
	protected AttackInfo m_attackInfo = null;
	
	protected State m_currentState;
	protected Quaternion m_prevWorldRot;
	protected Quaternion m_currentWorldRot;
	
	private PlayerLockedTarget m_prevLockedTarget = null;
	
	private int m_frameCounter = 0;
	
	/// <summary>
	/// -1 means unlimited lock cycles; a positive value is decremented once per cycle started; 0
	/// stops automatic re-locking.
	/// </summary>
	private int m_iAmountsOfAttackTimes = 0;
	
	/// <summary>
	/// Round-robin index into m_shotLaunchDataList, advanced after every missile.
	/// </summary>
	private int m_projectileShotIndex = 0;

	/// <summary>
	/// Reuses one cached AttackInfo and refills it at the parent's level on each call, so every
	/// caller gets the same object, overwritten by the latest call.
	/// </summary>
	public AttackInfo GetBurstDamage()
	{
		if(m_attackInfo == null)
		{
			m_attackInfo = new AttackInfo();
		}

		int iAttackLevel = m_parent.GetLevel ();
		m_homingMissile.AttackDef.GetAttackInfo(m_attackInfo, iAttackLevel);

		return m_attackInfo;
	}
		
	void Awake()
	{	
		m_currentState = State.Recentering;
		
		m_prevLockedTarget = null;
		m_frameCounter = 0;
		m_endFacingVec = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		
		m_parent = GetComponentInParent<AttackableObject>();
	}

	/// <summary>
	/// States run first, then Update_Internal may restart locking, so a Locked state set during one
	/// frame becomes attack targets on the next frame.
	/// </summary>
	void Update()
	{
		switch( m_currentState )
		{			
		case State.PrepareFiring:
			{
				Update_PrepareFiring();
				break;
			}
		case State.Firing:
			{						
				Update_Firing();
				break;
			}				
		case State.Locking:
			{
				UpdateTargetLocking();
				break;
			}			
		case State.Locked:
			{		
				EndTargetLocking();
				break;
			}
		}

		Update_Internal();
		
		m_frameCounter++;
	}
	
	void Update_PrepareFiring()
	{									
		// The cooldown counts down every frame spent in PrepareFiring, and firing only starts once
		// it reaches zero.
		m_burstCoolDown -= Time.deltaTime;
		
		if(m_attackTargets != null)
		{
			if((m_attackTargets.Count > 0) && (m_burstCoolDown <= 0.0f))
			{
				// Always takes the first dictionary entry; an invalid target is dropped through
				// TargetNext and another entry is tried on a later frame.
				KeyValuePair<string, PlayerAttackBurstTarget> pair = m_attackTargets.First();
				string prevRefID = pair.Key;
				PlayerAttackBurstTarget target = m_attackTargets[prevRefID];
				if(target.AttackRef.IsValid())
				{
					BeginFiring(target);
				}
				else
				{
					TargetNext(prevRefID);
				}
			}
		}
	}

	protected virtual void BeginFiring(PlayerAttackBurstTarget target)
	{
		m_shotCount = 0;
		// Starting the timer at the full cooldown delays the first shot by m_shotCooldownTime.
		m_shotTimer = m_shotCooldownTime;
		
		m_totalShots = target.NumBursts;
        m_currentTarget = target;
		m_currentState = State.Firing;
	}

	protected void Update_Firing()
	{
		m_shotTimer -= Time.deltaTime;
		
		if(m_shotTimer <= 0.0f)
		{
			// One missile per cooldown; e.g. NumBursts 3 with a 0.1s cooldown fires at about 0.1s,
			// 0.2s and 0.3s. The next tick then finds the count reached and moves on.
			if((m_currentTarget.AttackRef.IsValid()) && (m_shotCount < m_totalShots))
			{
				FireProjectile(m_currentTarget.AttackRef);
				m_shotCount++;
				
				m_shotTimer = m_shotCooldownTime;				
			}
			else
			{
				// Looks up the key by value. If the target is no longer in the map, the key is
				// null and the target's own RefID is used.
				string currentKey = m_attackTargets.FirstOrDefault(p => object.Equals(p.Value, m_currentTarget)).Key;
				TargetNext(currentKey ?? m_currentTarget.RefID);
			}

		}
	}

	protected virtual void Update_Internal()
	{
		// With no targets left, any state is forced to Recentering before a new cycle may begin,
		// which satisfies BeginTargetLocking's state check.
		if((m_attackTargets == null) || (m_attackTargets.Count == 0))
		{
			m_attackTargets = null;
			
			m_currentState = State.Recentering;

			// When a cycle finds nothing, EndTargetLocking returns to Recentering and the map
			// stays empty. With -1 the scan therefore repeats about every other frame.
			if((m_iAmountsOfAttackTimes == -1) || (m_iAmountsOfAttackTimes > 0))
			{
				if(m_iAmountsOfAttackTimes > 0)
				{
					m_iAmountsOfAttackTimes--;
				}
				
				BeginTargetLocking();
			}
		}
	}

	void LateUpdate()
	{
		Update_Facing();
	}

	protected void Update_Facing()
	{
		// Runs once per attack, on the frame after AttackLockedTargets sets StartAttack; later
		// targets reuse this averaged vector.
		if((m_attackTargets != null) && 
		   (m_attackTargets.Count > 0) &&
		   (m_currentState == State.StartAttack))
		{
			m_endFacingVec = Vector3.zero;

			Vector3 avgFacingVector = Vector3.zero;
			{
				foreach(KeyValuePair<string, PlayerAttackBurstTarget> attackTargetObj in m_attackTargets)
				{
					if(attackTargetObj.Value.AttackRef.IsValid())
					{
						Vector3 targetPosition = attackTargetObj.Value.GetPosition();
						// Aims at half the unit's approximate height above its position.
						targetPosition.y += attackTargetObj.Value.AttackRef.Attackable.ApproxHeight * 0.5f;
						
						Vector3 mainBarrellPos = transform.position + m_barrellOffset;
						targetPosition.y = Mathf.Clamp
						(
							targetPosition.y, 
							transform.position.y + m_xRotationBounds.x, 
							transform.position.y + m_xRotationBounds.y
						);
						
						// Sums unit directions from the barrel, whose offset is added in world
						// space without rotation.
						avgFacingVector += Vector3.Normalize(targetPosition - mainBarrellPos);
					}
				}
			}
			
			// Divides by the full entry count, so invalid entries still count in the average.
			avgFacingVector /= m_attackTargets.Count;
			m_endFacingVec = avgFacingVector;
			
			// Seeds both rotations with the actual pose so the first Turning slerp starts from
			// where the turret is.
			m_prevWorldRot = transform.rotation;
			m_currentWorldRot = transform.rotation;
		   	
			m_rotTimer = 0f;
			m_currentState = State.Turning;
		}

		TurnToTarget();
	}
		
	/// <summary>
	/// Removes the target from both collections. With others left it returns to Turning on the old
	/// facing vector, which usually passes the angle check at once and re-enters PrepareFiring.
	/// </summary>
	protected virtual void TargetNext(string prevRefID)
	{
		m_attackTargets.Remove(prevRefID);
		
		// Removes only the first object with a matching ID, then stops, since the list cannot be
		// changed while it is being iterated.
		foreach(AttackableObject obj in m_attackObjs)
		{
			if(obj.GetInstanceID().ToString() == prevRefID)
			{
				m_attackObjs.Remove(obj);
				break;
			}
		}
		
		if((m_attackTargets != null) && (m_attackTargets.Count > 0))
		{
			m_currentState = State.Turning;
		}
		else
		{
			m_currentState = State.Recentering;
		}
	}
	
	void PrepareFiring()
	{											
		m_burstCoolDown = m_burstCoolDownTime;		
		m_currentState = State.PrepareFiring;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
	
		Vector3 mainBarrellPos = transform.position + m_barrellOffset;
		Gizmos.DrawLine(mainBarrellPos, mainBarrellPos + transform.forward*10f);
	}

	/// <summary>
	/// The state is checked before the slerp. A switch to PrepareFiring in this call still rotates
	/// toward targetRot this frame, and later PrepareFiring or Firing frames use the final else
	/// branch.
	/// </summary>
	protected void TurnToTarget()
	{
		float delta = Time.deltaTime;
		float target_tracking = m_trackingSpeed;
		Quaternion targetRot = Quaternion.identity;
		
		if(m_currentState == State.Turning)
		{
			targetRot = Quaternion.LookRotation(m_endFacingVec);
			// m_prevWorldRot here is last frame's finished rotation.
			if(Quaternion.Angle(m_prevWorldRot, targetRot) < m_acceptableShootingAngle)
			{
				PrepareFiring();
			}
		}
		else if(m_currentState == State.Recentering)
		{
			target_tracking = m_recenterSpeed;	
			
			if(Quaternion.Angle(m_prevWorldRot, targetRot) < m_acceptableShootingAngle)
			{
				m_currentState = State.Recentering;
			}
		}
		else
		{
			targetRot = Quaternion.LookRotation(m_endFacingVec);
			
		}
						
		// Frame-rate scaled step; at 60 fps with speed 5, interp is about 0.083, closing roughly
		// 8% of the remaining angle each frame.
		float interp = Mathf.Clamp(delta * target_tracking, 0.0f, 1.0f);
		
		m_prevWorldRot = m_currentWorldRot;
	
		if(!m_preventRotation)
		{			
	        if (m_currentState == State.Recentering)
	        {
	            // Recentering eases back toward the forward-facing transform at m_recenterSpeed.
	            transform.rotation = Quaternion.Slerp(m_prevWorldRot, m_forwardFacingTransform.rotation, interp);
	        }
	        else
	        {
	            transform.rotation = Quaternion.Slerp(m_prevWorldRot, targetRot, interp);
	        }
		}

		m_currentWorldRot = transform.rotation;
	}
		
	public void AttackLockedTargets()
	{		
		// Each lock on a unit becomes one burst. A unit locked three times ends up with NumBursts
		// 3, and each burst fires one missile.
		foreach(PlayerLockedTarget lockedTarget in m_lockedTargets)
		{			
			if(lockedTarget.m_AttackableRef.IsValid())
			{
				string attackableID = lockedTarget.m_AttackableRef.Attackable.GetInstanceID().ToString();
        	
        		if((m_attackTargets != null) && (m_attackTargets.Count > 0) && (m_attackTargets.ContainsKey(attackableID)))
        		{
        			PlayerAttackBurstTarget existingTarget = m_attackTargets[attackableID];
        			// Each further lock on the same unit adds one burst rather than a second map
        			// entry. Units are keyed by instance ID, so units sharing a name stay
        			// separate.
        			existingTarget.NumBursts += 1;
        		}
        		else
        		{	
        			if(m_attackTargets == null)
        			{
        				m_attackTargets = new Dictionary<string, PlayerAttackBurstTarget>();
        			}
        			
        			PlayerAttackBurstTarget newTarget = new PlayerAttackBurstTarget(lockedTarget.m_AttackableRef, 1);
        	        m_attackTargets.Add(attackableID, newTarget);
        	        
        	        m_attackObjs.Add(lockedTarget.m_AttackableRef.Attackable);
        		}
			}
		}
		
		// Locks are consumed here, so EndTargetLocking sees an empty list on a later cycle unless
		// new locks are made.
		m_lockedTargets.Clear();
        m_currentState = State.StartAttack;
	}

	void TargetAllEnemies()
	{
		List<AttackableObject> attackables = new List<AttackableObject>();
		
		List<AttackableObject> searchList = new List<AttackableObject>();
		// DarkAngel launchers search the enemy list and all other factions search the friendly
		// list.
		if(m_parent.Faction == FactionType.DarkAngel)
		{
			AttackableObjectManager.GetEnemyObjects(searchList);
		}
		else
		{
			AttackableObjectManager.GetFriendlyObjects(searchList);
		}
		
		foreach(AttackableObject attackable in searchList)
		{
			// Only units whose UnitID equals m_unitIDLock and which are alive, on screen and
			// damageable are collected.
			if((attackable.UnitID == m_unitIDLock) && (!attackables.Contains(attackable)))
			{
				bool bIsDead = attackable.IsDead();
				bool bIsOnScreen = attackable.IsOnScreen();
				bool bCanTakeDamage = attackable.CanTakeDamage();
				
				if(!bIsDead && bIsOnScreen && bCanTakeDamage)
				{
					attackables.Add(attackable);
				}
			}
		}
		
		for(int i = 0; i < attackables.Count; i++)
		{
			if(!attackables[i].IsDead())
			{
				// Stops adding units once the lock list holds m_maxCharges locks.
				if(m_lockedTargets.Count < m_maxCharges)
				{
					ProcessEnemyHit(attackables[i], m_maxCharges, m_maxCharges);
				}
			}
		}
		
		m_currentState = State.Locked;
	}
	
	public void UpdateTargetLocking()
	{
		// Iterates backwards so RemoveAt does not shift entries that have not been checked yet.
		for(int i = m_lockedTargets.Count - 1; i >= 0; i--)
		{
			PlayerLockedTarget target = m_lockedTargets[i];
			if(!target.m_AttackableRef.IsValid())
			{
				m_lockedTargets.RemoveAt(i);
			}
		}	
	}

	void LockTarget(bool bExisting, AttackableObject obj)
	{
		PlayerLockedTarget lockTarget = null;
		if(bExisting)
		{
			lockTarget = new PlayerLockedTarget(obj.Ref, null, true);
		}
		else
		{
			lockTarget = new PlayerLockedTarget(obj.Ref, null, false);
		}
				
        m_lockedTargets.Add(lockTarget);
        m_prevLockedTarget = lockTarget;
	}
	
	public void BeginTargetLocking()
	{
		if((m_currentState == State.Idle) || (m_currentState == State.Recentering))
		{
			m_prevLockedTarget = null;
	
			if(m_lockedTargets != null)
			{
				m_lockedTargets.Clear();
			}

			if(m_attackTargets != null)
			{
				m_attackTargets.Clear();
			}
			m_attackObjs.Clear();
			
			m_currentState = State.Locking;
	
			TargetAllEnemies();
		}
	}
	
	public void EndTargetLocking()
	{
		if(m_lockedTargets.Count > 0)
		{
			AttackLockedTargets();
		}
		else
		{
			m_currentState = State.Recentering;
		}
		
		m_prevLockedTarget = null;
	}
 
    /// <summary>
    /// Setting attack times to 0 also stops Update_Internal from starting another lock cycle.
    /// </summary>
    public void CancelAttack()
    {
    	if(m_lockedTargets != null)
    	{
        	m_lockedTargets.Clear();
        }
        
    	if(m_attackTargets != null)
    	{
        	m_attackTargets.Clear();
        }
        
        m_attackObjs.Clear();
        
 		m_iAmountsOfAttackTimes = 0;
        m_currentState = State.Recentering;
    }
	
	protected virtual bool WeaponCanTarget(AttackableObject obj)
	{
		return true;
	}
	
	private void ProcessEnemyHit(AttackableObject obj, int maxNumLocks, int currentNumLocks)
	{
		PlayerLockedTarget currentLock = null;
		PlayerLockedTarget firstLock = null;

		// Counts existing locks on this unit, matched by reference identity of its Ref.
		int numLocksForSameType = RefreshLockOns(obj, ref currentLock, ref firstLock);
		
        int numTotalLocks = 1;
        if (AmmoDef.MultiLockOn)
        {
            // With multi-lock, e.g. maxNumLocks 20 gives 10 and armor allowing 3 gives 3 locks.
            // Without multi-lock a unit gets exactly one.
            int numFromHandling = Mathf.CeilToInt(maxNumLocks / 2f);
            int numFromArmor = ArmorDef.GetMaxLockOns(obj, GetBurstDamage());
            numTotalLocks = Mathf.Min(numFromHandling, numFromArmor);
        }
		
        if (currentLock == null)
        {
			// The first lock on a unit skips the maxNumLocks check and relies on the caller's
			// count check.
			ApplyFirstLock (obj);
        }
	
		numLocksForSameType = RefreshLockOns(obj, ref currentLock, ref firstLock);
		
		if (currentLock != null && numLocksForSameType < numTotalLocks)
        {
            // Adds locks from the current count up to numTotalLocks, each only while the whole
            // list is below maxNumLocks. E.g. 1 existing and 3 allowed adds two.
            for (int i = numLocksForSameType; i < numTotalLocks; ++i)
            {
                if (m_lockedTargets.Count < maxNumLocks)
                {
                    LockTarget(true, obj);
					numLocksForSameType = RefreshLockOns(obj, ref currentLock, ref firstLock);
                }
            }
        }
	}
	
	private void ApplyFirstLock (AttackableObject obj)
	{
		// Previous locks and target are different so make a new lock
		if (m_prevLockedTarget != null) 
		{
			LockTarget(false, obj);
		} 
		else
		{
			LockTarget(false, obj);
		}
	}
	
	/// <summary>
	/// currentLock ends as the last matching lock and firstLock as the earliest, which is set only
	/// if still null on entry.
	/// </summary>
	private int RefreshLockOns(AttackableObject obj, ref PlayerLockedTarget currentLock, ref PlayerLockedTarget firstLock)
	{
		int numLocksForSameType = 0;
		
        for (int i = 0; i < m_lockedTargets.Count; ++i)
        {
        	if((object)m_lockedTargets[i].m_AttackableRef == (object)obj.Ref)
            {
                numLocksForSameType++;
                currentLock = m_lockedTargets[i];
                if (firstLock == null)
		        {
		            firstLock = currentLock;
		        }
            }
        }
        
        return numLocksForSameType;
	}
	
	private void FireProjectile(AttackableObjectReference attackableRef)
	{
		GameObject newShotObject = PTPoolManager.AllocFromPool(m_homingMissile.gameObject, PTPoolManager.EObjectType.Projectile);
		ProjectileHomingMissile newMissile = newShotObject.GetComponent<ProjectileHomingMissile>();

		//store out the right and left as the missiles are still hot for 2 sec and will continue on the path of the turret before
        //the turret has a chance to react. This causes the missiles to shoot forwards until the turret has a chance to redirect.

		m_side = -m_side;
		
		// Random pitch and yaw within ±m_rotRandomisation degrees about local forward, converted
		// to world space by the launcher's rotation.
		Vector3 randomDir = Quaternion.Euler(Random.Range(-m_rotRandomisation, m_rotRandomisation), Random.Range(-m_rotRandomisation, m_rotRandomisation), 0) * Vector3.forward;
		
		Vector3 storedOrientation = transform.TransformDirection(randomDir);

		//launch missile from main barrel
		Vector3 missileStartPos = m_shotLaunchDataList[m_projectileShotIndex].LaunchTransform.position;
		newMissile.Launch(missileStartPos, storedOrientation, attackableRef, m_parent, Vector3.zero, m_parent.Faction, 0, false);
		
		++m_projectileShotIndex;
		// With 3 launch points the missiles leave from points 0, 1, 2, 0 and so on.
		if(m_projectileShotIndex >= m_shotLaunchDataList.Length)
		{
			m_projectileShotIndex = 0;
		}
	}
	
	/// <summary>
	/// Takes effect when Update_Internal next finds no targets. Pass -1 for unlimited cycles or a
	/// positive count.
	/// </summary>
	public void SetAttackTimes(int iAmountOfAttackTimes)
	{
		m_iAmountsOfAttackTimes = iAmountOfAttackTimes;
	}

}
