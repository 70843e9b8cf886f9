/*
 * Runs the player's carapace weapon: it picks and locks targets, turns to face them, and fires
 * bursts from a shared charge pool. BeginTargetLocking starts only from Idle or Recentering with
 * full charges. It clears old locks and calls TargetAllEnemies, which gathers candidates from
 * aim-point raycasts and five lock-type priorities, then adds locks through ProcessEnemyHit up to
 * the current charge count. EndTargetLocking releases HUD indicators; if shooting is allowed and
 * locks exist, AttackLockedTargets turns them into burst targets and sets StartAttack. Each Update
 * processes the cooldown, runs the PrepareFiring or Firing step, prunes targets in
 * Update_Internal, then calls Update_Facing. Subclasses supply Init, Update_Firing, Update_Facing
 * and AmmoDef.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayerCarapaceWeapon : MonoBehaviour
{
	//--------------------------------------------------------------------
	protected enum State
	{
		/// <summary>
		/// Idle and ReTarget are never assigned in this class; Idle is only compared in
		/// BeginTargetLocking. Update dispatches only PrepareFiring and Firing, and TurnToTarget
		/// reads Turning and Recentering.
		/// </summary>
		Idle,
		StartAttack,
		Turning,
		Recentering,
		ReTarget,
		PrepareFiring,
		Firing,
		Locking,
	}
	
	//--------------------------------------------------------------------
	// inspector
	[SerializeField]
	private float m_lockDelay = 0.2f;
	[SerializeField]
	private float m_multiLockDelay = 0.2f;
	[SerializeField]
	protected Vector2 m_xRotationBounds = new Vector2(-5f, 5f);
	/// <summary>
	/// TurnToTarget multiplies this by Time.deltaTime and clamps the result to 0..1 as the Slerp
	/// fraction; e.g. 5 at 0.02 s per frame moves 0.1 of the remaining angle each frame.
	/// </summary>
	[SerializeField]
	private float m_trackingSpeed = 5f;
	/// <summary>
	/// Used in place of m_trackingSpeed while Recentering, with the same per-frame fraction rule.
	/// </summary>
	[SerializeField]
	private float m_recenterSpeed = 1f;
	/// <summary>
	/// Delay that PrepareFiring loads into m_burstCoolDown; Update_PrepareFiring counts it down
	/// before BeginFiring may start.
	/// </summary>
	[SerializeField]
	protected float m_burstCoolDownTime = 0.1f;
	[SerializeField]
	private float m_engageDelay = 0.3f;
	[SerializeField]
	protected float m_rotRandomisation = 10f;
	[SerializeField]
	protected float m_launchOffset = 1f;
	[SerializeField]
	protected Vector3 m_barrellOffset = new Vector3(0f, 1f, 0f);
	
	/// <summary>
	/// TargetAllEnemies tries these five in order. An enemy already collected is skipped, so a type
	/// listed twice (LargeUnit by default) fills only its first slot and the later slot stays
	/// empty.
	/// </summary>
	[SerializeField]
	private AttackableLockType m_lockPriority1 = AttackableLockType.GroundTroop;
	
	[SerializeField]
	private AttackableLockType m_lockPriority2 = AttackableLockType.LargeUnit;
	
	[SerializeField]
	private AttackableLockType m_lockPriority3 = AttackableLockType.LargeUnit;
	
	[SerializeField]
	private AttackableLockType m_lockPriority4 = AttackableLockType.Flying;
	
	[SerializeField]
	private AttackableLockType m_lockPriority5 = AttackableLockType.Projectile;
	
	//--------------------------------------------------------------------
	// properties
	protected float m_side = 1f;
	protected float m_burstCoolDown;
	protected float m_rotTimer;
	protected Vector3 m_endFacingVec = Vector3.zero;
	protected AttackInfo m_attackInfo;
	/// <summary>
	/// Filled by AttackLockedTargets with one entry per locked object. Update_Internal sets it to
	/// null when no valid entry remains, so callers test for null before use.
	/// </summary>
	protected List<PlayerAttackBurstTarget> m_attackTargets = new List<PlayerAttackBurstTarget>();
	
	protected State m_currentState;
	/// <summary>
	/// Charge pool: locking needs it full, the lock count is capped by its current charges, and
	/// BeginFiring consumes one charge per burst.
	/// </summary>
	private PlayerCooldown m_coolDown = new PlayerCooldown();
	private const int NUM_LOCK_PRIORITIES = 5;
	protected Quaternion m_prevWorldRot;
	/// <summary>
	/// Last lock added by LockTarget; reset to null when locking begins and ends.
	/// </summary>
	private PlayerLockedTarget m_prevLockedTarget;
	private List<PlayerLockedTarget> m_lockedTargets = new List<PlayerLockedTarget>();
	/// <summary>
	/// Its parity picks the starting angle of the raycast probe pattern in TargetAllEnemies.
	/// </summary>
	private int m_frameCounter;
	/// <summary>
	/// Scratch list reused by ValidateTargets, so entries are not removed while it is still
	/// indexing m_attackTargets.
	/// </summary>
	private List<AttackableObjectReference> m_deadTargets = new List<AttackableObjectReference>();
	
	public static bool ControlToggle = true;

	public virtual AttackDef AmmoDef { get { return null; } }
	
	public float EngageDelay { get { return m_engageDelay; } }
	
	//--------------------------------------------------------------------
	
	public virtual AttackInfo GetBurstDamage()
	{
		return m_attackInfo;
	}
	//--------------------------------------------------------------------
	
	public void OnAttach( GameObject playerRoot )
	{	
		// Registers this weapon on the root's Player component; a root without one is left
		// unchanged.
		Player player = playerRoot.GetComponent<Player>();
		if( player != null )
			player.m_CarapaceWeapon = this;	
	}
	private void Awake()
	{
		// Capacity and reload rate come from the equipped carapace item. With no item the defaults
		// are 16 and 2. The item's reload value is divided by 1000, so 1500 becomes 1.5.
		InventoryItem carapaceItem = GameData.GetInstance().GetActiveKnightState().GetEquippedItem( ItemSlot.Weapon_Carapace );
		
		int maxEnergy = 16;
		float rechargeRate = 2f;
		
		if(carapaceItem != null)
		{
			maxEnergy = (int)carapaceItem.GetStats().m_fWeaponCapacity;
			rechargeRate = (float)carapaceItem.GetStats().m_fReloadRate/1000f;
		}
		
		m_coolDown.Init( maxEnergy, rechargeRate, 1, 0, 0 );
		// Starting in Recentering lets the first BeginTargetLocking call pass its state check.
		m_currentState = State.Recentering;
		m_prevLockedTarget = null;
		m_frameCounter=0;
		m_endFacingVec = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		// Subclass setup runs after the base state and rotation are reset.
		Init();
	}
	//--------------------------------------------------------------------
	protected virtual void Init()
	{
	}
	//--------------------------------------------------------------------
	private void Update()
	{
		// The cooldown is processed every frame in every state, before the state step.
		m_coolDown.Process( Time.deltaTime,true,false );
		
		switch( m_currentState )
		{
			case State.PrepareFiring:
				Update_PrepareFiring();
				break;
			case State.Firing:
				Update_Firing();
				break;
		}
		Update_Internal();
		Update_Facing();
		
		m_frameCounter++;
	}
	
	//--------------------------------------------------------------------
	private void Update_PrepareFiring()
	{				
		// The countdown runs every frame in this state, even while targets are still being
		// validated.
		m_burstCoolDown -= Time.deltaTime;
		ValidateTargets();
		// ValidateTargets has just removed dead entries, so First() returns a live target once the
		// delay has run out.
		if( m_attackTargets != null && GetNumValidTargets() > 0 && m_burstCoolDown <= 0f)
		{
			PlayerAttackBurstTarget newTarget = m_attackTargets.First();		
			BeginFiring( newTarget );
		}
	}
	//--------------------------------------------------------------------
	protected virtual void BeginFiring( PlayerAttackBurstTarget target )
	{
		m_currentState = State.Firing;	
		// A target with NumBursts n consumes n charges, one per lock that was placed on it.
		m_coolDown.ConsumeCharges( target.NumBursts );
	}
	//--------------------------------------------------------------------
	protected virtual void Update_Firing()
	{
	}
	//--------------------------------------------------------------------
	protected virtual void Update_Internal()
	{	
		// This runs after the state step in every state. When the list is null or holds no valid
		// target, it becomes null and the state becomes Recentering, including during Locking,
		// whose list BeginTargetLocking has emptied.
		ValidateTargets();
		if( m_attackTargets == null || GetNumValidTargets() == 0 )
		{
			m_attackTargets = null;
			m_currentState = State.Recentering;	
		}
	}
	//--------------------------------------------------------------------
	private void ValidateTargets()
	{
		// Invalid references are collected first and removed in a second pass; removing inside the
		// index loop would skip the element after each removal.
		m_deadTargets.Clear();
		
		if( m_attackTargets != null )
		{
			for(int i=0; i<m_attackTargets.Count; i++)
			{
				if( !m_attackTargets[i].AttackRef.IsValid() )
				{
					m_deadTargets.Add( m_attackTargets[i].AttackRef );
				}
			}
		
			for(int i=0; i<m_deadTargets.Count; i++)
			{
				// Matching uses reference identity and removes only the first entry holding that
				// reference.
				PlayerAttackBurstTarget dyingTarget = FindInTargetList( m_deadTargets[i] );
				if( dyingTarget != null )
				{
					m_attackTargets.Remove( dyingTarget );
				}
			}
		}
	}
	//--------------------------------------------------------------------
	private int GetNumValidTargets()
	{
		// Re-checks IsValid for each entry. The caller must ensure the list is not null. Straight
		// after ValidateTargets the result equals Count.
		int numValid = 0;
		for(int i=0; i<m_attackTargets.Count; i++)
		{
			PlayerAttackBurstTarget target = m_attackTargets[i];
			if( target.AttackRef.IsValid() )
			{
				numValid++;
			}
		}
		return numValid;
	}
	//--------------------------------------------------------------------
	void LateUpdate()
	{	
	}
	//--------------------------------------------------------------------
	protected virtual void Update_Facing()
	{
	}
	//--------------------------------------------------------------------
	protected virtual void TargetNext( PlayerAttackBurstTarget prev )
	{
		// Drops the finished target, prunes dead ones, then turns toward the next target if any
		// remain or recenters otherwise.
		if( prev != null )
		{			
			m_attackTargets.Remove( prev );
		}
		
		ValidateTargets();
		if( m_attackTargets != null && m_attackTargets.Count > 0 )		
		{		
			m_currentState = State.Turning;
		}
		else
		{
			m_currentState = State.Recentering;
		}
	}
	//--------------------------------------------------------------------
	protected virtual void SortLeftToRight( ref List<AttackableObject> objsToSort )
	{
		// Compares each object's screen x on the main camera, projected anew for every comparison.
		// With screen x values 300 and 100, the object at 100 sorts first.
		objsToSort.Sort (delegate(AttackableObject a1, AttackableObject a2) 
		{
			Camera mainCamera = CameraManager.GetInstance().GetMainCamera();
			Vector3 aScreenPos1 = mainCamera.WorldToScreenPoint(a1.transform.position);
			Vector3 aScreenPos2 = mainCamera.WorldToScreenPoint(a2.transform.position);
			return aScreenPos1.x.CompareTo(aScreenPos2.x);
		});
	}
	//--------------------------------------------------------------------
	protected virtual void SortRightToLeft( ref List<AttackableObject> objsToSort )
	{
		objsToSort.Sort (delegate(AttackableObject a1, AttackableObject a2) 
		{
			Camera mainCamera = CameraManager.GetInstance().GetMainCamera();
			Vector3 aScreenPos1 = mainCamera.WorldToScreenPoint(a1.transform.position);
			Vector3 aScreenPos2 = mainCamera.WorldToScreenPoint(a2.transform.position);
			// Operands are swapped from SortLeftToRight, so larger screen x sorts first.
			return aScreenPos2.x.CompareTo(aScreenPos1.x);
		});
	}

	//--------------------------------------------------------------------
	private void PrepareFiring()
	{	
		m_burstCoolDown = m_burstCoolDownTime;		
		m_currentState = State.PrepareFiring;		
	}
	//--------------------------------------------------------------------
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		
		Vector3 firePos = transform.position + m_barrellOffset;
		Gizmos.DrawLine( firePos, firePos + transform.forward * 10f );
	}
	//--------------------------------------------------------------------
	protected void TurnToTarget()
	{
		// In Turning, the goal is m_endFacingVec, and the state moves to PrepareFiring once the
		// rotation saved last frame is within 10 degrees of it. In Recentering, the goal stays
		// identity and is applied to localRotation, so the weapon returns to its rest pose
		// relative to its parent at m_recenterSpeed.
		float elapsedSecs = Time.deltaTime;
		float trackingSpeed = m_trackingSpeed;
		
		Quaternion endRot = Quaternion.identity;
		
		if( m_currentState == State.Turning )
		{
			endRot = Quaternion.LookRotation( m_endFacingVec );
		
			if (Quaternion.Angle( m_prevWorldRot, endRot ) < 10f)
			{
				PrepareFiring();
			}
		}
		else if( m_currentState == State.Recentering )
		{
			trackingSpeed = m_recenterSpeed;	
		
			if (Quaternion.Angle( m_prevWorldRot, endRot ) < 10f)
			{
				m_currentState = State.Recentering;
			}
		}
		else
		{
			// Other states track m_endFacingVec in world space without moving on to firing.
			endRot = Quaternion.LookRotation( m_endFacingVec );
		}
		// The clamp caps the fraction at 1 on long frames; e.g. 0.5 s × 5 = 2.5 becomes 1, a full
		// snap to the goal.
		float stepSize = Mathf.Clamp( elapsedSecs * trackingSpeed, 0f, 1f );
		// Records the world rotation before this frame's Slerp; the next call's 10-degree test
		// compares against it.
		m_prevWorldRot = transform.rotation;
		
		if( m_currentState == State.Recentering )
		{
			transform.localRotation = Quaternion.Slerp( transform.localRotation, endRot, stepSize );
		}
		else
		{
			transform.rotation = Quaternion.Slerp( transform.rotation, endRot, stepSize );
		}
	}
	//--------------------------------------------------------------------
	public void AttackLockedTargets()
	{		
		// Repeated locks on one object add bursts to a single entry. For example, three locks on A
		// and one on B give A NumBursts 3 and B NumBursts 1.
		foreach( PlayerLockedTarget lockTarg in m_lockedTargets )
		{
			if( m_attackTargets != null && m_attackTargets.Count > 0  && (FindInTargetList( lockTarg.m_AttackableRef ) != null) )
			{
				PlayerAttackBurstTarget storedTarg = FindInTargetList( lockTarg.m_AttackableRef );
				storedTarg.NumBursts++;
			}
			else
			{	
				if(m_attackTargets == null)
					m_attackTargets = new List<PlayerAttackBurstTarget>();
								
				PlayerAttackBurstTarget newTarg = new PlayerAttackBurstTarget( lockTarg.m_AttackableRef, 1 );				
				m_attackTargets.Add(newTarg);
			}
			
		}
		
		// Locks are consumed here, and StartAttack hands the targets to the firing states.
		m_lockedTargets.Clear();
		m_currentState = State.StartAttack;
	}
	//--------------------------------------------------------------------
	public PlayerAttackBurstTarget FindInTargetList( AttackableObjectReference atkRef )
	{
		// The references are cast to object so the test is reference identity, not an overloaded
		// ==. m_attackTargets must not be null.
		for(int i=0; i<m_attackTargets.Count; i++)
		{
			AttackableObjectReference storedRef = m_attackTargets[i].AttackRef;
			if( (object)storedRef == (object)atkRef )
			{
				return m_attackTargets[i];
			}
		}
		return null;
	}
	//--------------------------------------------------------------------
	public PlayerCooldown GetCooldown()
	{
		return m_coolDown;
	}
	//--------------------------------------------------------------------
	
	private void SortPriorityHostileType( List<AttackableObject> srcList, int startIndex, int endIndex, ref List<AttackableObject> destList, bool leftToRight )
	{
		// endIndex acts as a count: start 1 and count 3 copy indices 1, 2 and 3. The whole of
		// destList is then sorted.
		for( int i=startIndex; i<startIndex + endIndex; i++ )
		{
			destList.Add(srcList[i]);
		}
		
		if( leftToRight )
		{
			SortLeftToRight( ref destList );
		}
		else
		{
			SortRightToLeft( ref destList );
		}
	}
	//--------------------------------------------------------------------
	private void TargetAllEnemies( Vector3 aimingPos )
	{
		List<AttackableObject> rollOverPriorityTargets = new List<AttackableObject>();
		
		CameraManager camMan = Game.GetInstance().GetCameraManager();
		// The first probe is at the aim point. Up to three more lie on a circle around it, 120
		// degrees apart, and probing stops at the first probe that finds a target.
		int numTestProjectilesPerFrame = 4;
		// Odd frames start at π instead of 0, which flips the probe triangle each frame.
		float angleSincos = ((m_frameCounter & 1)>0) ? Mathf.PI : 0f;
		
		// Radius scales with screen height: 64 pixels at 720 high, 96 pixels at 1080 high.
		float distFromPlayer = Screen.height / 720f * 64f;
		bool hitTarget = false;
		for(int i=0; i<numTestProjectilesPerFrame && !hitTarget; i++)
		{
			Vector3 newTestPoint = new Vector3( aimingPos.x, aimingPos.y );
			
			if( i > 0 )
			{					
			newTestPoint.x += distFromPlayer * Mathf.Sin( angleSincos );
			newTestPoint.y += distFromPlayer * Mathf.Cos( angleSincos );
			

			angleSincos += (Mathf.PI * 2f) / 3f;
			}
			
			Ray ray = camMan.GetMainCamera().ScreenPointToRay( newTestPoint );
			RaycastHit[] hits = Physics.RaycastAll( ray, 10000, LayerHelper.PlayerShotLayerMask() );
					
			if( hits != null && hits.Length > 0 )
			{
				bool stopTestingHits = false;					
				// Hits are sorted with HitDistanceComparer and walked in that order. A hit that is
				// not attackable ends the walk and blocks any hits after it. Dead or off-screen
				// attackables are passed over.
				System.Array.Sort( hits, new HitDistanceComparer() );				
				for(int j=0; j<hits.Length && !stopTestingHits; j++)
				{
					RaycastHit hitInfo = hits[j];
					
					AttackableObject attackable = Projectile.GetAttackable( hitInfo.transform.gameObject );
					if( attackable == null )
					{
						// not an attackable...game over
						stopTestingHits = true;
					}
					else
					{
						bool isDead = attackable.IsDead();
						bool isOnScreen = attackable.IsOnScreen();
						
						if(!isDead)
						{
							if( isOnScreen )
							{	
								// At most one rollover target is taken, because both loops stop as
								// soon as one is found.
								rollOverPriorityTargets.Add( attackable );	
								hitTarget = true;
								stopTestingHits = true;								
							}
						}									
					}
					
				}					
			}
		}
		
		List<AttackableObject> enemies = new List<AttackableObject>();
		AttackableObjectManager.GetEnemyObjects( enemies );

		List<AttackableObject> prioritizedTargets = new List<AttackableObject>();
		// Either 0 or 1. It marks where the priority groups begin in rollOverPriorityTargets,
		// which also serves as the collection list.
		int numRollovers = (rollOverPriorityTargets.Count <= 0) ? 0 : 1;
		
		if( rollOverPriorityTargets.Count > 0 )
		{
			prioritizedTargets.AddRange( rollOverPriorityTargets );
		}
		
		// For each priority, enemies of that type that are not already collected, alive, on screen
		// and able to take damage are appended. Each group therefore fills numHostileTypes[i]
		// consecutive slots. The rollover target skips the CanTakeDamage check.
		AttackableLockType[] lockPriorities = new AttackableLockType[NUM_LOCK_PRIORITIES] { m_lockPriority1, m_lockPriority2, m_lockPriority3, m_lockPriority4, m_lockPriority5 };
		int[] numHostileTypes = new int[NUM_LOCK_PRIORITIES];
		for( int i=0; i<NUM_LOCK_PRIORITIES; i++ )
		{
			foreach( AttackableObject enemy in enemies )
			{
				if( enemy.BaseType == lockPriorities[i] && !rollOverPriorityTargets.Contains(enemy) )
				{
					bool isDead = enemy.IsDead();
					bool isOnScreen = enemy.IsOnScreen();
					bool canTakeDamage = enemy.CanTakeDamage();
					
					if(!isDead)
					{
						if( isOnScreen )
						{
							if( canTakeDamage )
							{
								rollOverPriorityTargets.Add( enemy );
								numHostileTypes[i]++;
							}
						}
					}
				}
			}
		}
		
		// Directions alternate over the non-empty groups only: the first is sorted right to left
		// (count 1 is odd), the second left to right, and so on.
		int startTargetCount = 1;
		int startIndex = numRollovers;
		for( int i=0; i<NUM_LOCK_PRIORITIES; i++ )
		{
			if( numHostileTypes[i] > 0 )
			{
				List<AttackableObject> sortedList = new List<AttackableObject>();
				SortPriorityHostileType( rollOverPriorityTargets, startIndex, numHostileTypes[i], ref sortedList, startTargetCount%2==0 );
				
				startIndex += numHostileTypes[i];
				
				prioritizedTargets.AddRange( sortedList );
				
				startTargetCount++;
			}
		}
		
		// Candidates are locked in priority order while the lock count is below the current
		// charges. ProcessEnemyHit may place several locks on a single enemy.
		for( int i=0; i<prioritizedTargets.Count; i++ )
		{
			if( prioritizedTargets[i].IsDead() )
			{
				continue;
			}
			else if( !prioritizedTargets[i].IsOnScreen() )
			{
				continue;
			}
			else
			{
				// BeginTargetLocking only calls this path with full charges, so both values match
				// here.
				int numLocksOn = GetCooldown().GetNumCharges();
				int maxLocksOn = GetCooldown().GetMaxCharges();
				
				if( m_lockedTargets.Count < numLocksOn )
				{
					ProcessEnemyHit( prioritizedTargets[i], maxLocksOn, numLocksOn );					
				}
			}
		}
		
		// play lock on sound
		if( m_lockedTargets.Count != 0 )
		{
			PTAudio.GetInstance().Play("Player_CarapaceAim", transform.position, false);
		}
	}
	//--------------------------------------------------------------------
	public void UpdateTargetLocking( Vector3 targetPos, float zoomTimer )
	{	
		{
			// Only locks whose references became invalid are removed, and their HUD indicators are
			// released. Iterating backwards keeps RemoveAt indices correct.
			for(int i = m_lockedTargets.Count-1; i>=0; i--)
			{
				PlayerLockedTarget target = m_lockedTargets[i];
				if( !target.m_AttackableRef.IsValid() )
				{
					if( target.m_HUDLockedTarget != null )
					{
						target.m_HUDLockedTarget.Release();
					}
					
					m_lockedTargets.RemoveAt(i);
				}				
			}
		}
	}
	//--------------------------------------------------------------------
	private void LockTarget( bool bExisting, AttackableObject obj )
	{
		// An extra lock on an already locked object (bExisting true) gets no HUD indicator. A
		// first lock allocates one and binds it to the object.
		PlayerLockedTarget newTarget = null;
		if(bExisting )
		{
			newTarget = new PlayerLockedTarget( obj.Ref, null, true );
		}
		else
		{		
			newTarget = new PlayerLockedTarget( obj.Ref, Game.GetInstance().GetHUD().AllocLockedTargetIndicator(), false );
			newTarget.m_HUDLockedTarget.Init( obj.Ref );
		}
		
		m_lockedTargets.Add( newTarget );
		m_prevLockedTarget = newTarget;
		
		// play lock on sound
		PTAudio.GetInstance().Play("Player_CarapaceLockOn", transform.position, false);
	}
	//--------------------------------------------------------------------
	public void	EndTargetLocking( bool shootingAllowed )
	{	
		// Indicators are released in every case. The lock entries survive only to feed
		// AttackLockedTargets when shooting is allowed.
		foreach( PlayerLockedTarget target in m_lockedTargets )
		{
			if( target.m_HUDLockedTarget != null )
			{
				target.m_HUDLockedTarget.Release();
			}
		}
		
		// clear all targets if not allowed to shoot
		if( shootingAllowed )
		{
			if( m_lockedTargets.Count > 0 )
			{
				Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.CarapaceUses);
				AttackLockedTargets();
			}
			else
			{
				m_currentState = State.Recentering;
			}
		}
		else
		{
			m_currentState = State.Recentering;
		}
		
		m_prevLockedTarget = null;
	}
	//--------------------------------------------------------------------
	public void	BeginTargetLocking( Vector3 aimingPos )
	{		
		// A request is accepted only from Idle or Recentering with a full charge pool. Otherwise
		// existing locks and state are left untouched.
		if(m_currentState == State.Idle || m_currentState == State.Recentering)
		{
			if(m_coolDown.GetNumCharges() == m_coolDown.GetMaxCharges())
			{
				m_prevLockedTarget = null;
				
				// clear previous locks
				if(m_lockedTargets != null)
					m_lockedTargets.Clear();
				
				if(m_attackTargets != null)
					m_attackTargets.Clear();
					
				m_currentState = State.Locking;
				
				TargetAllEnemies( aimingPos );
			}
		}
		
		// Any call made while charges are not full reports the weapon out of ammo, whatever the
		// state. A call that is refused only because of the state reports nothing.
		if(m_coolDown.GetNumCharges() != m_coolDown.GetMaxCharges())
		{
			Game.GetInstance().OnWeaponOutOfAmmo( SelectedWeaponType.CarapaceWeapon );
		}
	}
	//--------------------------------------------------------------------
	protected virtual bool WeaponCanTarget( AttackableObject obj )
	{
		return true;
	}
	//--------------------------------------------------------------------
	private void ProcessEnemyHit( AttackableObject obj, int maxNumLocks, int currentNumLocks )
	{
		// startLocks is the number of locks this object should end with. Without MultiLockOn it is
		// 1. With it, it is the smallest of the current charges, half the maximum rounded up, and
		// ArmorDef.GetMaxLockOns. For example, max 16, charges 16 and an armour limit of 5 give
		// min(min(16, 8), 5) = 5.
		PlayerLockedTarget currentLock = null;
		PlayerLockedTarget firstLock = null;
		
		int currentLockOns = RefreshLockOns( obj, ref currentLock, ref firstLock );
		
		int startLocks = 1;
		
		if( AmmoDef.MultiLockOn )
		{
			// first lock is used to determine the pulses, afterwards.
			// this is to prevent reduced locks
			int maxStartLocks =  Mathf.CeilToInt(maxNumLocks/2f);
			int localStartLocks = Mathf.Min( currentNumLocks, maxStartLocks );
			int localLocks = ArmorDef.GetMaxLockOns(obj, GetBurstDamage());
			
			startLocks = Mathf.Min(localStartLocks, localLocks );
		}
	
		if( currentLock == null )
		{
			ApplyFirstLock( obj );
		}
		
		// recalcuate based on first lock
		currentLockOns = RefreshLockOns( obj, ref currentLock, ref firstLock );
		
		if( currentLock != null )
		{
			if( currentLockOns < startLocks )
			{		
				// Each pass pulses the first lock's HUD indicator with the new count and adds a
				// lock without an indicator. The total lock count is capped at maxNumLocks.
				for( int i=currentLockOns; i<startLocks; i++)
				{
					if( m_lockedTargets.Count < maxNumLocks )
					{
					float timeLocked = currentLock.m_fTimeLocked;
					HUDLockedTarget thisHUD = firstLock.m_HUDLockedTarget;
					
					// use first lock target index for correct hud targeting
					ApplyMultiLock(obj, currentLockOns, timeLocked, thisHUD );
					
					// recalcuate based on first lock
					currentLockOns = RefreshLockOns( obj, ref currentLock, ref firstLock );
					}
				}
			}
		}
	}
	//--------------------------------------------------------------------
	private void ApplyFirstLock( AttackableObject obj )
	{	
		// Either branch adds a new lock with its own HUD indicator.
		if( m_prevLockedTarget != null )
		{
			// normal lock
			LockTarget( false, obj );
		}
		else
		{
			// immediate lock			
			LockTarget( false, obj );			
		}
	}
	//--------------------------------------------------------------------
	private void ApplyMultiLock( AttackableObject obj, int currentLockOns, float timeLocked, HUDLockedTarget currentLockHUD )
	{
		if( currentLockHUD != null )
		{			
			currentLockHUD.Pulse( currentLockOns+1 );
		}
		
		LockTarget( true, obj );
	}
	//--------------------------------------------------------------------
	void RefreshCrosshair( Vector3 targetPos,int maxNumLocks, float zoomTimer )
	{		
		// The lock-on fraction is 1 once the lock count reaches maxNumLocks, and 0 otherwise.
		float lockedFrac = 0f;
		if( m_lockedTargets.Count >= maxNumLocks )
		{
			lockedFrac = 1f;
		}
		
		Game.GetInstance().GetHUD().SetCrosshairState( HUD.ECrosshairType.LockOn, true, targetPos, lockedFrac, 0f, zoomTimer, false );
	}
	//--------------------------------------------------------------------
	int RefreshLockOns( AttackableObject obj, ref PlayerLockedTarget currentLock, ref PlayerLockedTarget firstLock )
	{			
		// Counts the lock entries on obj. currentLock ends as the last match; firstLock is set to
		// the first match only if it was null on entry, so it keeps its value across the repeated
		// calls in ProcessEnemyHit.
		int currentLockOns = 0;
		for( int i=0; i<m_lockedTargets.Count; i++ )
		{
			if( (object)m_lockedTargets[i].m_AttackableRef == (object)obj.Ref )
			{
				currentLockOns ++;
				currentLock = m_lockedTargets[i];
				
				if( firstLock == null )
				{
					firstLock = currentLock;
				}
			}
		}
		
		return currentLockOns;
	}
}
