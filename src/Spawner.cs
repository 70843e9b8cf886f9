/***************************************************************************

 File:		Spawner.cs
 Desc:		Unit/Object spawner makes stuff spawn to fixed paths

 ***************************************************************************/

using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpawnerPathPoint
{
		public Vector3	m_vPos;
		public Vector3	m_vDir;

		public float	m_fDistance;
		public int		m_iWaypoint;
		/// <summary>
		/// 1 keeps the spawner's full half width; 0.5 halves the path width here.
		/// </summary>
		public float	m_fWidthScale;	// #SPAWN: New scale of the path line at this point (relative to the spawner's HalfWidth)

		public SpawnerPathPoint(Vector3 vPos)
		{
				m_vPos = vPos;
				m_iWaypoint = -1;
				m_fWidthScale = 1f;
		}

		/// <summary>
		/// Returns the distance from a plane defined at this path point, at right angles to the spawn direction.
		/// </summary>
		/// <param name="vLocalPos">The local-space position to check.</param>
		/// <returns>Distance from the plane.</returns>
		public float DistanceFromPlane(Vector3 vLocalPos)
		{
				// The plane normal is the path direction, so positive distances lie ahead of this
				// point along the path.
				Plane planeAtPoint = new Plane(m_vDir, m_vPos);
				return planeAtPoint.GetDistanceToPoint(vLocalPos);
		}
		/// <summary>
		/// Returns true if vLocalPos is further forwards than this plane.
		/// </summary>
		/// <param name="vLocalPos">The local-space position to check.</param>
		/// <returns>True if in front of this plane.</returns>
		public bool PassedPlane(Vector3 vLocalPos)
		{
			Plane planeAtPoint = new Plane(m_vDir, m_vPos);
			return planeAtPoint.GetDistanceToPoint(vLocalPos) > 0.0f;
		}
}
[Serializable]
public class SpawnerWaypoint : SpawnerPathPoint
{
    public string CoverPointID;
	public bool FindNearestCover;
    public SpawnerBase UnitsSpawnerBase;
    [SerializeField] KeyEventResponder m_KeyEventResponder;
	public List<WaypointCommand> lWaypointCommand = new List<WaypointCommand>();

	public SpawnerWaypoint(Vector3 vPos) : base(vPos) {}

    public KeyEventResponder GetKeyEventResponder()
    {
        // Created on first request so older serialised waypoints without a responder still return
        // one.
        if (m_KeyEventResponder == null)
            m_KeyEventResponder = new KeyEventResponder(); // Init on "all fields".

        return m_KeyEventResponder;
    }

}

public class Spawner : SpawnerBase
{
	//*** Constants *************************************************************
	public const float	k_fHandleSize = 0.75f;		// #SPAWN: Set radius of editor node handles

	//*** Private Fields ********************************************************

	[SerializeField] [HideInInspector] float m_fLength;		// Total length of path (cached value)
	[SerializeField] [HideInInspector] SpawnerPathSmoothing m_eSmoothing;
	[SerializeField] [HideInInspector] GameObject m_ObjectToSpawn = null;	// Object/unit to spawn (optional, used if prefab is overriding)
	/// <summary>
	/// Units are spread over this distance to each side of the path centre, scaled by each point's
	/// m_fWidthScale.
	/// </summary>
	[SerializeField] [HideInInspector] float m_fHalfWidth;				// Half the width of the road traversable path (width spawns either side of the center)
	[SerializeField] [HideInInspector] float m_fMinSpawnDelay = 0f;			// Minimum number of seconds between spawns
  [SerializeField] [HideInInspector] float m_fMaxSpawnDelay = 0f;			// Maximum number of seconds between spawns
	[SerializeField] [HideInInspector] int m_iSpawnerFlags = 0;				// #SPAWN: Optional flags to assign to spawnable units (e.g., for counting)
  [SerializeField] [HideInInspector] ECoverPointGroup m_eCoverPointGroup;	// #SPAWN: Optional cover set to assign units to

	// Initial parameters for human spawner ONLY! Change this later on (without overriding if we add a separate class).
	[SerializeField] [HideInInspector] bool m_bAircraftArc = false;			// #SPAWN: Flag to use proper arc spawning for aircraft
  [SerializeField] [HideInInspector] bool m_bFriendly = false;          // Is friendly unit?

	int m_iNumSpawned;											// Tracks the current number of objects spawned
	float m_fSpawnDelay;										// Tracks the delay between spawning each object
	float	m_fSpawnAngle;										// The current angle around the spawn circle (if multiple)
	float	m_fSpawnStep;										// How much the angle increases per spawn (in spawn circle)
  ESpawnerState m_eState;                   // State of the spawner
  CustomSpawnLocationData m_cCustomSpawnLocation; // Spawn animation settings
  int[] m_aSpawnShuffle;                      // Shuffle array

	protected GameObject m_SelectedObjectPrefab;

	//*** Visualization-Only Fields *********************************************

  [HideInInspector]
  public Vector3 k_vRenderOffset = new Vector3( 0.0f, 0.1f, 0.0f ); // needed to make it more visible
	[HideInInspector] [SerializeField] List<SpawnerWaypoint> m_Waypoints = new List<SpawnerWaypoint>();	// Waypoints are only really used for map editors
	[SerializeField] [HideInInspector] SpawnerPathPoint[] m_aPoints = new SpawnerPathPoint[0];	// This is a sampled version of the waypoints, used for movement along the line and rendering
  [SerializeField] [HideInInspector] int m_iSubdivSteps = 2;				// Sampled path is split up into segments based on the subdivision
	[SerializeField] [HideInInspector] bool m_bSnapToGround = true;			// Spawn positions are snapped to the ground
	
  [HideInInspector] [SerializeField] string m_ObjectNameToSpawn = string.Empty; // Name of an object to spawn (can use if no object is defined above)
	[HideInInspector] [SerializeField] int m_iNumToSpawn = 1;					// Number to spawn of the object/unit
	[HideInInspector] [SerializeField] Vector3 m_vArcParams = new Vector3(120.0f, 60f, 70f);
	[HideInInspector] [SerializeField] string m_sUnitID = string.Empty;		// #SPAWN: An ID that can be associated with the spawner (useful for a map editor or another spawner specifying a base)

	List<AttackableObject>		m_ActiveSpawnedAttackables = new List<AttackableObject>();		// #SPAWN: Cache of attackables that have been spawned

	/// <summary>
	/// Holds the last group offset so path-following units can read it through GetSpawnOffset.
	/// </summary>
	Vector3	m_vSpawnOfs = Vector3.zero;

	//*** Methods ***************************************************************

    public static Color k_GizmoCol = new Color(0.8f, 1, 0.8f);
	public static Color k_FeintYellowCol = new Color(1.0f, 1.0f, 0.2f, 0.25f);
	public static Color k_LightGreyedCol = new Color(0, 0.6f, 0, 0.5f);
    public static Color k_GreyedCol = new Color(0, 0.6f, 0, 0.8f);

    void Start() 
    {
		// The prefab is chosen once at start; a later change to the name or object is not picked
		// up unless SelectPrefab runs again.
		SelectPrefab();
	}

	/// <summary>
	/// Move to the state to start spawning.
	/// </summary>
	public override void BeginSpawning()
	{
		// Reset spawn count and timer
		m_iNumSpawned = 0;
		// Zero delay lets the first unit spawn on the first ProcessSpawning call.
		m_fSpawnDelay = 0.0f;

		// Progress to first spawn instantly

		// Reset the rotation angle
		if(m_iNumToSpawn > 0)
		{
			// A random start angle, then equal steps, so a group of 4 sits 90 degrees apart around
			// the circle.
			m_fSpawnAngle = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
			m_fSpawnStep = (2f * Mathf.PI) / (float)m_iNumToSpawn;

			// Re-shuffle
			m_aSpawnShuffle = new int[m_iNumToSpawn];
			for(int i=0; i<m_iNumToSpawn; ++i)
			{
				m_aSpawnShuffle[i] = i;
			}

			// Then shuffle the the numbers
			for(int i=0; i<m_iNumToSpawn; ++i)
			{
				int iOtherNum = UnityEngine.Random.Range(0, m_iNumToSpawn);
				int iNum = m_aSpawnShuffle[i];
				m_aSpawnShuffle[i] = m_aSpawnShuffle[iOtherNum];
				m_aSpawnShuffle[iOtherNum] = iNum;
			}
		}

		m_eState = ESpawnerState.Spawning;
	}

	/// <summary>
	/// Selects the prefab to spawn.
	/// </summary>
	/// <returns><c>true</c>, if prefab was selected, <c>false</c> otherwise.</returns>
	public virtual bool SelectPrefab()
	{
		m_SelectedObjectPrefab = null;

		// A resource name takes priority over the assigned object; the path is relative to a
		// Resources folder.
		if (m_ObjectNameToSpawn != string.Empty) 
        {
			m_SelectedObjectPrefab = Resources.Load("Prefabs/Spawnables/" + m_ObjectNameToSpawn, typeof(GameObject)) as GameObject;
		} 
        else if (m_ObjectToSpawn != null) 
        {
			m_SelectedObjectPrefab = m_ObjectToSpawn;
		}

		return (m_SelectedObjectPrefab != null);
	}

	/// <summary>
	/// Spawn those dudes/objects for parachuting and such!
	/// </summary>
	/// <returns><c>true</c>, if spawning is complete, <c>false</c> if spawning has been interrupted and will continue after this</returns>
	public override bool ProcessSpawning()
	{
		// With no prefab there is nothing to spawn, so the spawner reports itself finished at
		// once.
		if(m_SelectedObjectPrefab == null)
		{
			return true;
		}

		// Spawn until finished or until interrupted by something like a tick count
		m_fSpawnDelay -= Time.deltaTime;

		// Delay is subtracted rather than reset, so overshoot carries into the next wait and at
		// most one unit spawns per frame.
		if (m_fSpawnDelay <= 0.0f)
		{
			// Allocate the unit to spawn from the pool
			GameObject goSpawn = PTPoolManager.AllocFromPool(m_SelectedObjectPrefab, PTPoolManager.EObjectType.Attackable, 
				this.transform.position, Quaternion.identity);

			AttackableObject spawnObjAtk = goSpawn.GetComponent<AttackableObject>();
			if( spawnObjAtk != null )
			{
				spawnObjAtk.UnitID = this.m_sUnitID;
				spawnObjAtk.m_GroupNumber = m_iNumSpawned;
			}

			// If factional spawning, calculate a position offset
			Vector3 vOfs = Vector3.zero;
			if(m_iNumToSpawn > 1)
			{
                // Any nonzero maximum delay switches from circular spread to an even line across
                // the width.
                bool bIsSyncingMechanism = m_fMaxSpawnDelay > 0;

				if( bIsSyncingMechanism )
				{
					int iSpawnIndex = m_aSpawnShuffle[m_iNumSpawned];// To replicate similar logic to the random shuffle, we do some nonsense calcs.
					// Maps shuffled indices 0..n-1 onto -1..1; with 3 units they sit at -1, 0 and
					// 1. Only reached when more than one unit is spawned, so the divisor is never
					// zero.
					float fRatio = (float)iSpawnIndex / (float)(m_iNumToSpawn - 1);
					vOfs.x = Mathf.Lerp(-1.0f, 1.0f, fRatio);
					vOfs.z = 0.0f;
				}
				else
				{	
					// Spawning a 'factional' group, so offset randomly within a circle so they spread from
					// the spawn point, but still move along the path with the path centre
					float fDistFromCentre = UnityEngine.Random.Range(0.5f, 1f);
					vOfs.x = Mathf.Sin(m_fSpawnAngle) * fDistFromCentre;
					vOfs.z = Mathf.Cos(m_fSpawnAngle) * fDistFromCentre;
				}

				m_fSpawnAngle += m_fSpawnStep;

				m_vSpawnOfs = vOfs;
			}

      // Cache scale before parenting
      Vector3 vScale = goSpawn.transform.localScale;

			// Factor in spawn width stretching
			float fHalfWidth = m_fHalfWidth;
			if(m_aPoints != null && m_aPoints.Length > 0)
			{
				// The width at the first path point is used, since spawning happens at the path
				// start.
				fHalfWidth *= m_aPoints[0].m_fWidthScale;
			}

			// Perform the spawn from this spawner
			Vector3 spawnOriginPos = GetSpawnPos();
			goSpawn.transform.localPosition = spawnOriginPos;
			if( null == m_cCustomSpawnLocation )
			{
				// Offset is in the spawner's local axes, scaled from the unit range -1..1 to world
				// width.
				goSpawn.transform.localPosition += transform.TransformDirection(vOfs * fHalfWidth);
				goSpawn.transform.localRotation = transform.rotation;
			}
			else
			{
				// spread out spawn groups
				float fOffZpos = UnityEngine.Random.Range(m_cCustomSpawnLocation.GetZOffsetMin(), m_cCustomSpawnLocation.GetZOffsetMax());
				goSpawn.transform.localPosition += new Vector3(0, 0, fOffZpos);

				AttackableSmallHumanoid objSmallHuman = (AttackableSmallHumanoid)goSpawn.GetComponent(typeof(AttackableSmallHumanoid));

				if( null != objSmallHuman )
				{
					// Units placed at a vehicle exit wait there; the same z jitter is passed so
					// they keep their spread.
					objSmallHuman.SetUnitToWaitAtSpawn(m_cCustomSpawnLocation, m_iNumSpawned, fOffZpos);
					objSmallHuman.SetArmorBuffFactorValue(m_cCustomSpawnLocation.VehicleUnitArmorBuff);
				}

				goSpawn.transform.localRotation = m_cCustomSpawnLocation.transform.rotation;
			}
			goSpawn.transform.localScale = vScale;

			// #SPAWN: Add the spawned enemies to our internal list of enemies (with death callback)
			AttackableObject atk = goSpawn.GetComponent<AttackableObject>();
			if(atk != null)
			{
        atk.SetSpawnerFlags(m_iSpawnerFlags);
        // Tracked so despawns, armour changes and release from the spawn point can reach every
        // live unit.
        m_ActiveSpawnedAttackables.Add(atk);
        atk.OnSpawn(this);
			}

			m_iNumSpawned++;

      // #SPAWN: Work out next units spawn delay
      m_fSpawnDelay += UnityEngine.Random.Range(m_fMinSpawnDelay, m_fMaxSpawnDelay);
		}

		// Return true if spawning complete
		bool bFinished = (m_iNumSpawned >= m_iNumToSpawn);

		if(bFinished)
		{
			// Mark spawner no longer needed
			m_eState = ESpawnerState.Done;
		}

        return bFinished;
	}

	/// <summary>
	/// Resets a spawner that has done it's thing (only for game objects if it's not gonna be destroyed)
	/// </summary>
	public void ResetSpawning()
	{
		m_eState = ESpawnerState.Ready;
	}

	/// <summary>
	/// Returns the state of the spawner
	/// </summary>
	/// <returns>The current state of the spawner.</returns>
	public ESpawnerState GetState()
	{
		return m_eState;
	}

	//*** Events Management *****************************************************

	public void OnDespawn(AttackableObject atk)
	{
		if (m_ActiveSpawnedAttackables.Contains(atk))
			m_ActiveSpawnedAttackables.Remove(atk);
	}

	//*** Unit Settings *********************************************************
		
	/// <summary>
	/// Gets the spawn offset defined by directionality (e.g., start spawning to the left or right along the containing direction)
	/// </summary>
	/// <returns>The spawn offset.</returns>
	public Vector3 GetSpawnOffset()
	{
		return m_vSpawnOfs;
	}

	public string GetUnitID()
	{
		return m_sUnitID;
	}
	public void SetUnitID(string unitID)
	{
		m_sUnitID = unitID;
	}

  public bool IsFriendly()
  {
    return m_bFriendly;
  }
  public void SetFriendly(bool bFriend)
  {
    m_bFriendly = bFriend;
  }

	public int GetNumberToSpawn()
	{
		return m_iNumToSpawn;
	}

	//*** Waypoint Helper functions ********************************************

	public List<SpawnerWaypoint> GetWaypoints()
	{
		return m_Waypoints;
	}

	public SpawnerPathPoint[] GetPoints()
	{
		return m_aPoints;
	}

	public int WaypointToPathPoint(int iWP)
	{
		// Each waypoint spans m_iSubdivSteps sampled points; for waypoint 3 with 2 steps this
		// returns point 6, clamped into the array range.
		int iPt = iWP * m_iSubdivSteps;
		if(iPt < 0)
		{
			iPt = 0;
		}
		if(iPt >= m_aPoints.Length)
		{
			iPt = m_aPoints.Length - 1;
		}

		return iPt;
	}

	//*** Spatial Helper Functions **********************************************

	public SpawnerPathSample SampleAtPoint(int iPoint)
	{
		SpawnerPathSample sample = new SpawnerPathSample();

		sample.vPos = transform.TransformPoint(m_aPoints[iPoint].m_vPos);
		sample.vDir = transform.TransformDirection(m_aPoints[iPoint].m_vDir);
		sample.fHalfWidth = m_fHalfWidth * m_aPoints[iPoint].m_fWidthScale;

		return sample;
	}

	public SpawnerPathSample SampleAtWayPoint(int iPoint)
	{
		SpawnerPathSample sample = new SpawnerPathSample();

		sample.vPos = transform.TransformPoint(m_Waypoints[iPoint].m_vPos);
		sample.vDir = transform.TransformDirection(m_Waypoints[iPoint].m_vDir);
		sample.fHalfWidth = m_fHalfWidth * m_Waypoints[iPoint].m_fWidthScale;

		return sample;
	}

	/// <summary>
	/// Samples at a position along the path using interpolation (but doesn't lookup direction - took ages to optimise it)
	/// </summary>
	/// <returns>The at distance.</returns>
	/// <param name="fDistance">Distance to search for.</param>
	/// <param name="vSpawnOfs">Spawn offset is used to calculate any sideways offsets necessary along the direction vector</param>
	public SpawnerPathSample SampleAtDistance(float fDistance, Vector3 vSpawnOfs)
	{
		SpawnerPathSample sample = new SpawnerPathSample();
		// Check you're not stupid first
		if(fDistance <= 0f)
		{
			// Before the start, the path continues straight back along the first direction.
			sample.vPos = m_aPoints[0].m_vPos + m_aPoints[0].m_vDir * fDistance;
			sample.vDir = m_aPoints[0].m_vDir;
			sample.fHalfWidth = m_aPoints[0].m_fWidthScale * m_fHalfWidth;
		}
		else if(fDistance >= m_fLength)
		{
			// Past the end, the path continues straight along the last direction by the excess
			// distance.
			sample.vPos = m_aPoints[m_aPoints.Length-1].m_vPos + m_aPoints[m_aPoints.Length-1].m_vDir * (fDistance-m_fLength);
			sample.vDir = m_aPoints[m_aPoints.Length-1].m_vDir;
			sample.fHalfWidth = m_aPoints[m_aPoints.Length-1].m_fWidthScale * m_fHalfWidth;
		}
		else
		{
			int iPt = FindPointByDistance(fDistance);

			float fPtDist = fDistance - m_aPoints[iPt].m_fDistance;
			// Fraction of the way between the two bracketing points; for distances 10 and 14 and
			// fDistance 11 it is 0.25.
			float fFactor = fPtDist / (m_aPoints[iPt+1].m_fDistance - m_aPoints[iPt].m_fDistance);

			sample.vPos = Vector3.Lerp(m_aPoints[iPt].m_vPos, m_aPoints[iPt+1].m_vPos, fFactor);
			// Direction is lerped, not renormalised, so it can be shorter than unit length between
			// points.
			sample.vDir = Vector3.Lerp(m_aPoints[iPt].m_vDir, m_aPoints[iPt+1].m_vDir, fFactor);
			sample.fHalfWidth = Mathf.Lerp(m_aPoints[iPt].m_fWidthScale, m_aPoints[iPt+1].m_fWidthScale, fFactor) * m_fHalfWidth;
		}

		// Transform direction into world-space (to be used for offsetting the position)
		sample.vDir = transform.TransformDirection(sample.vDir);

		// Offset the position if a spawn offset is defined (for spreading the path randomly)
		if(vSpawnOfs.x != 0 || vSpawnOfs.z != 0)
		{
			// If a width is defined, factor it in
			float fPosOffset = 0.0f;
			// With no width the offset collapses to zero, so units follow the centre line.
			if(m_fHalfWidth > 0.0f)
			{
				fPosOffset = sample.fHalfWidth;
			}

			// Decompose position offset
			Vector3 vSpawnOfsNorm = vSpawnOfs;
			// Uses the horizontal perpendicular (z, -x) of the path direction, so x spreads units
			// across the path. The z part of the offset is not used.
			vSpawnOfs.x = vSpawnOfsNorm.x * sample.vDir.z * fPosOffset;
			vSpawnOfs.z = vSpawnOfsNorm.x * -sample.vDir.x * fPosOffset;
		}

		// Computing spawn position relative to this editor node.
		sample.vPos = transform.TransformPoint(sample.vPos) + vSpawnOfs;

    return sample;
	}

	/// <summary>
	/// Performs a binary search for the right point based on the distance to one of the spawn points
	/// </summary>
	/// <returns>The index of the point faster/closer to the other found distance</returns>
	/// <param name="fDist">Dist.</param>
	public int FindPointByDistance(float fDist)
	{
			int iIndex = 0;
			// Searches segment starts only, so iHalfWay + 1 is always a valid index. Distances
			// must rise along the array.
			int iMax = m_aPoints.Length-2;
			while(iIndex <= iMax)
			{
					int iHalfWay = (iIndex + iMax) / 2;
					if(m_aPoints[iHalfWay].m_fDistance > fDist)
					{
							iMax = iHalfWay - 1;
					}
					else if(fDist > m_aPoints[iHalfWay+1].m_fDistance)
					{
							iIndex = iHalfWay + 1;
					}
					else
					{
							return iHalfWay;
					}
			}

			// This should never happen! If it does, the fMax is wrong somewhere or the fDist is wrong somewhere - (or, indeed, the shape of the plotted line needs help)!
			return -1;
	}

	/// <summary>
	/// Returns the total length (total distance) of the spawner
	/// </summary>
	/// <returns>The total length.</returns>
	public float GetTotalLength()
	{
			return m_fLength;
	}

	/// <summary>
	/// Gets a way point by index.
	/// </summary>
	/// <returns>The way point.</returns>
	/// <param name="iIdx">Index.</param>
	public SpawnerWaypoint GetWayPoint(int iIdx)
	{
		if(iIdx < 0 || iIdx >= m_Waypoints.Count)
		{
			return null;
		}

		return m_Waypoints[iIdx];
	}

	public ECoverPointGroup GetCoverPointGroup()
	{
		return m_eCoverPointGroup;
	}

  public int GetNumSubdivSteps()
  {
    return m_iSubdivSteps;
  }

  private Vector3 GetSpawnPos()
  {
    Vector3 vPos = Vector3.zero;

    if( null == m_cCustomSpawnLocation )
    {
      vPos = transform.position;
    }
    else
    {
      // Cycles through the spawn points; with 4 points unit 5 goes back to point 1.
      vPos = m_cCustomSpawnLocation.GetWorldPositionOfSpawnLocation(m_iNumSpawned % m_cCustomSpawnLocation.iSpawnPoints);
    }

    return vPos;
  }

  public void SetCustomSpawnLocationData(CustomSpawnLocationData data)
  {
    m_cCustomSpawnLocation = data;
  }

	public void AllowUnitsSpawnedInVehicleToMove(float fRemoveArmorBuffDelay)
	{
		AttackableObject objSmallUnit;
		for(int i = 0; i < m_ActiveSpawnedAttackables.Count; i++)
		{
			// GetComponent picks out humanoids; units of other kinds keep waiting flags and buffs
			// untouched.
			objSmallUnit = (AttackableObject)m_ActiveSpawnedAttackables[i].GetComponent(typeof(AttackableSmallHumanoid));

			if(null != objSmallUnit)
			{

				((AttackableSmallHumanoid)m_ActiveSpawnedAttackables[i]).SetAllowedToStartMovingFromSpawn(true);

				// Movement is allowed at once while the armour bonus stays on for the given delay.
				m_ActiveSpawnedAttackables[i].DisableArmorBuffAfterDelay(fRemoveArmorBuffDelay);

			}


		}
	}


	public void EnableVehicleUnitsArmorBuff()
	{
		for(int i = 0; i < m_ActiveSpawnedAttackables.Count; i++)
		{
		m_ActiveSpawnedAttackables[i].EnableArmorBuff();
		}
}



	public List<AttackableObject> GetUnitsStuckAtSpawn()
	{
		List<AttackableObject> lUnitsStuckAtSpawn = new List<AttackableObject>();

		for(int i = 0; i < m_ActiveSpawnedAttackables.Count; i++)
		{
			// Only humanoid units that have not yet been allowed to move are returned.
			if(null != (AttackableSmallHumanoid)((AttackableSmallHumanoid)m_ActiveSpawnedAttackables[i].GetComponent(typeof(AttackableSmallHumanoid)))) // if the attackable object is a unit
			{
				if(!((AttackableSmallHumanoid)m_ActiveSpawnedAttackables[i]).GetAllowedToStartMovingFromSpawn())
				{
					lUnitsStuckAtSpawn.Add(m_ActiveSpawnedAttackables[i]);
				}
			}
		}


		return lUnitsStuckAtSpawn;
	}
}
