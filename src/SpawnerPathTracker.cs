using UnityEngine;

/// <summary>
/// Tracks a position's distance along a Spawner's point list, resolving it against the segment
/// around the expected next point before falling back to a nearest-point search.
/// </summary>
public class SpawnerPathTracker
{
	/// <summary>
	/// Resets to "before the first point": the next point is 1, so the first segment checked is 0
	/// to 1.
	/// </summary>
	public void Init ( Spawner sp )
	{
		m_Spawner = sp;
		m_fDistance = 0;
		m_iFurthestPointPassed = -1;
		m_iNextPoint = 1;
	}
	
	/// <summary>
	/// Needs at least two points; with fewer the call returns and the previous distance and
	/// validity stay as they were.
	/// </summary>
	public void Update ( Vector3 vPos )
	{
		if ( m_Spawner == null )
			return;
		
		SpawnerPathPoint[] aPoints = m_Spawner.GetPoints();
		if ( aPoints == null || aPoints.Length < 2 )
			return;
		
		//convert position to spawner local space
		Vector3 vLocalPos = m_Spawner.transform.InverseTransformPoint( vPos );
		
		//check if we can resolve the point from the segment between the sections it's moved through 
		CheckCurrentSegments( vLocalPos );
		
		//if we're still not valid
		if ( m_bValid == false )
		{
			//let's find where we are from the start
			InitNextPoint( vLocalPos );
			
			//check for segment?
			CheckCurrentSegments( vLocalPos );
			
			//if not
			if ( m_bValid == false )
			{
				//just assign the starting
				m_fDistance = aPoints[ Mathf.Min( m_iNextPoint, aPoints.Length -1 ) ].m_fDistance;
			}
		}
		
		//if we've passed the furthest passed add to the count
		if ( m_iNextPoint - 1 > m_iFurthestPointPassed )
		{
			// The furthest-passed index only grows, so moving backwards along the path never
			// lowers the waypoint count.
			m_iFurthestPointPassed = m_iNextPoint -1;
			// Points are subdivision steps, so dividing by the step count gives the waypoint
			// index; with 4 steps, point 9 lies in waypoint 2.
			m_iFurthestWaypointPassed = m_iFurthestPointPassed / m_Spawner.GetNumSubdivSteps();
		}
	}
	
	public int GetFurthestWaypointPassed ()
	{
		return m_iFurthestWaypointPassed;
	}
	
	public bool EndReached ()
	{
		// End is reached once the last point index has been passed, which the last-point check
		// sets directly.
		return m_iFurthestPointPassed >= m_Spawner.GetPoints().Length -1;
	}
	
	public int GetLastPointIndex()
	{
		return m_Spawner.GetPoints().Length -1;
	}
	
	void CheckCurrentSegments ( Vector3 vLocalPos )
	{
		SpawnerPathPoint[] aPoints = m_Spawner.GetPoints();
		
		// Cleared first so that a failed check leaves the tracker invalid rather than keeping last
		// frame's result.
		m_bValid = false;

		//check the last segment
		if ( m_iNextPoint > 0 && m_iNextPoint < aPoints.Length )
		{
			CheckSegment( vLocalPos, m_iNextPoint -1, m_iNextPoint );
			if ( m_bValid )
				return;
		}
		
		//check segment containing current
		if ( m_iNextPoint >= 0 && m_iNextPoint < aPoints.Length -1 )
		{
			CheckSegment( vLocalPos, m_iNextPoint, m_iNextPoint +1 );
			if ( m_bValid )
				return;
		}

		//special check for first point
		if ( m_iNextPoint == 0 )
		{
			// Before the first plane the distance goes negative, measured from that plane.
			float fDistToFirst = aPoints[m_iNextPoint].DistanceFromPlane( vLocalPos );
			if ( fDistToFirst <= 0 )
			{
				m_fDistance = fDistToFirst;
				m_bValid = true;
				return;
			}
		}
		
		//special check for last point
		if ( m_iNextPoint >= aPoints.Length -1 )
		{
			float fDistToLast = aPoints[aPoints.Length-1].DistanceFromPlane( vLocalPos );
			if ( fDistToLast >= 0 )
			{
				// Past the last plane the distance keeps growing beyond the path length by the
				// distance from that plane.
				m_fDistance = aPoints[aPoints.Length-1].m_fDistance + fDistToLast;
				m_bValid = true;
				m_iFurthestPointPassed = aPoints.Length -1;
				m_iFurthestWaypointPassed = m_iFurthestPointPassed / m_Spawner.GetNumSubdivSteps();
				return;
			}
		}
	}
	
	/// <summary>
	/// Inside a segment means in front of the first plane and behind the second; the second sign is
	/// flipped so both tests read "&gt;= 0".
	/// </summary>
	void CheckSegment ( Vector3 vLocalPos, int iP0, int iP1 )
	{
		SpawnerPathPoint[] aPoints = m_Spawner.GetPoints();
		
		float fDot0 = aPoints[iP0].DistanceFromPlane( vLocalPos );
		float fDot1 = -aPoints[iP1].DistanceFromPlane( vLocalPos );
		
		//if we're before the first and after the last
		if ( fDot0 >= 0.0f && fDot1 >= 0.0f )
		{
			//calc our relative position
			float fLerp = fDot0 / ( fDot0 + fDot1 );
			
			//now calc distance
			m_fDistance = Mathf.Lerp( aPoints[iP0].m_fDistance, aPoints[iP1].m_fDistance, fLerp ); 
			m_bValid = true;
			m_iNextPoint = iP1;
			return;
		}
	}
	
	void InitNextPoint ( Vector3 vLocalPos )
	{
		//just go through every point and pick the closest point
		SpawnerPathPoint[] aPoints = m_Spawner.GetPoints();
		
		//find closest
		float fClosestDistSq = float.MaxValue;
		int iClosestPoint=0;
		
		int iCount = aPoints.Length;
		for ( int i = 0; i < iCount; i++ )
		{
			float PointDistSq = (aPoints[i].m_vPos - vLocalPos).sqrMagnitude;
			if ( PointDistSq < fClosestDistSq )
			{
				fClosestDistSq = PointDistSq;
				iClosestPoint = i;
			}
		}
		// Ahead of the closest point's plane means that point is passed, so the next point is one
		// after it, capped at the point count.
		if ( aPoints[iClosestPoint].PassedPlane( vLocalPos ) )
		{
			m_iNextPoint = Mathf.Min( iClosestPoint + 1, aPoints.Length );
		}
		else
		{
			//we're behind it and still haven't passed
			m_iNextPoint = iClosestPoint;
		}
	}
	
	public bool IsDistanceValid()
	{
		return m_bValid;
	}
	
	public float GetDistance()
	{
		return m_fDistance;
	}
	
	Spawner m_Spawner;
	float m_fDistance;
	bool m_bValid;
	int m_iFurthestPointPassed = -1;
	int m_iFurthestWaypointPassed = -1;
	int m_iNextPoint = -1;
}
