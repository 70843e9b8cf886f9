using UnityEngine;

/// <summary>
/// Projects a world position onto a spline as a distance along it, and remembers the furthest point
/// reached so progress never goes back.
/// </summary>
public class GameSplineTracker
{
	private GameSpline			m_Spline				= null;
	private float				m_fDistance				= 0f;
	private bool				m_bValid				= false;
	private int					m_iFurthestPointPassed	= -1;
	private int					m_iFurthestControlPointPassed	= -1;
	private int					m_iNextPoint			= -1;

	public GameSplineTracker()
	{
	}

	public void Init(GameSpline spline)
	{
		m_Spline = spline;
		m_fDistance = 0f;

		m_iFurthestPointPassed = -1;
		// Control point 0 counts as passed from the start.
		m_iFurthestControlPointPassed = 0;

		m_iNextPoint = 1;	// Set to 1 so that when we initialise GetNextPoint, it starts searching from point 0 until 1; then we find the correct starting point
	}

	public void Update(Vector3 vPos)
	{
		if (m_Spline == null)
		{
			return;
		}

		GameSplinePoint[] aPoints = m_Spline.GetPoints();
		if (aPoints == null || aPoints.Length < 2)
		{
			return;
		}

		// Point planes are stored in local space, so the position must be converted to match.
		Vector3 vLocalPos = m_Spline.transform.InverseTransformPoint(vPos);

		// First check if point is in between points, surrounding m_iNextPoint
		CheckCurrentSegments(vLocalPos);

		// If point is not in between the current surrounding points, make an assumption to find the closest point and ensure we re-check that segment
		if (!m_bValid)
		{
			// After a jump, the nearest baked point is used to restart the search before giving
			// up.
			InitNextPoint(vLocalPos);
			CheckCurrentSegments(vLocalPos);

			// If point is still not valid then just stay on the current point
			if (!m_bValid)
			{
				// The index is clamped because InitNextPoint can set it to Length.
				m_fDistance = aPoints[Mathf.Min(m_iNextPoint, aPoints.Length - 1)].m_fDistance;
			}
		}

		// Track the furthest point we passed across the line; this will be used to calculate our final distance; so we never 'turn back' if we reach the end past those points
		if ((m_iNextPoint-1) > m_iFurthestPointPassed)
		{
			m_iFurthestPointPassed = m_iNextPoint - 1;
			// Baked index over subdivisions gives the control point: baked point 9 with 4 steps is
			// control point 2.
			m_iFurthestControlPointPassed = m_iFurthestPointPassed / m_Spline.GetNumSubdivSteps();
		}
	}

	public int GetFurthestControlPointPassed()
	{
		return m_iFurthestControlPointPassed;
	}

	// Determine if the local position is between two points
	private void CheckCurrentSegments(Vector3 vLocalPos)
	{
		GameSplinePoint[] aPoints = m_Spline.GetPoints();
		// Callers read m_bValid right after this, so it is cleared first.
		m_bValid = false;

		// Test points around the currently active point
		if (m_iNextPoint > 0 && m_iNextPoint < aPoints.Length)
		{
			CheckSegment(vLocalPos, m_iNextPoint - 1, m_iNextPoint);
			if (m_bValid)
				return;
		}

		if (m_iNextPoint >= 0 && m_iNextPoint < aPoints.Length - 1)
		{
			CheckSegment(vLocalPos, m_iNextPoint, m_iNextPoint + 1);
			if (m_bValid)
				return;
		}

		// Also check whether it's past the start or end points
		if (m_iNextPoint == 0)
		{
			float fPlane = aPoints[m_iNextPoint].DistanceFromPlane(vLocalPos);
			if (fPlane <= 0f)
			{
				// Before the first plane the distance is negative, the plane distance itself.
				m_fDistance = fPlane;
				m_bValid = true;
				return;
			}
		}
		if (m_iNextPoint >= aPoints.Length - 1)
		{
			float fPlane = aPoints[aPoints.Length - 1].DistanceFromPlane(vLocalPos);
			if (fPlane >= 0f)
			{
				m_fDistance = aPoints[aPoints.Length - 1].m_fDistance + fPlane;
				m_bValid = true;

				// Moving past the end plane marks the whole spline as passed, even when approached
				// out of order.
				m_iFurthestPointPassed = aPoints.Length - 1;
				m_iFurthestControlPointPassed = m_iFurthestPointPassed / m_Spline.GetNumSubdivSteps();
				return;
			}
		}
	}

	private void CheckSegment(Vector3 vLocalPos, int iP0, int iP1)
	{
		GameSplinePoint[]	aPoints		= m_Spline.GetPoints();
		float fDist0 =  aPoints[iP0].DistanceFromPlane(vLocalPos);
		// Negated so both values are positive only when the position sits between the two planes.
		float fDist1 = -aPoints[iP1].DistanceFromPlane(vLocalPos);

		if (fDist0 >= 0f && fDist1 >= 0f)
		{
			// Distance 1 from the first plane and 3 from the second gives t of 0.25.
			float t = fDist0 / (fDist0 + fDist1);
			m_fDistance = Mathf.Lerp(aPoints[iP0].m_fDistance, aPoints[iP1].m_fDistance, t);
			m_bValid = true;
			m_iNextPoint = iP1;
		}
	}

	// Create an assumption about what the next segment is if the local position wasn't found in between the current points; from this the spline search algorithm will be started again
	private void InitNextPoint(Vector3 vLocalPos)
	{
		GameSplinePoint[] aPoints = m_Spline.GetPoints();
		float fMinSqDist = float.MaxValue;
		int iClosest = 0;
		int iPointNum = aPoints.Length;
		for (int i = 0; i < iPointNum; ++i)
		{
			float fSqDist = (aPoints[i].m_vPos - vLocalPos).sqrMagnitude;
			if (fSqDist < fMinSqDist)
			{
				fMinSqDist = fSqDist;
				iClosest = i;
			}
		}

		if (aPoints[iClosest].PassedPlane(vLocalPos))
			m_iNextPoint = Mathf.Min(iClosest + 1, aPoints.Length);
		else
			m_iNextPoint = iClosest;
	}
	
	public bool IsDistanceValid()
	{
		return m_bValid;
	}

	public float GetDistance()
	{
		return m_fDistance;
	}

	public bool EndReached()
	{
		return (m_iFurthestPointPassed >= (m_Spline.GetPoints().Length - 1));
	}
	
	/// <summary>
	/// Only the last checkpoint is considered; without a patrol manager, the checkpoint's control
	/// point must have been strictly passed.
	/// </summary>
	public bool PassedLastCheckpoint()
	{
		if (PatrolManager.GetInstance() == null)
		{
			System.Collections.Generic.List<GameSplineControlPoint> controlPoints = m_Spline.GetControlPoints();

			for (int i = controlPoints.Count - 1; i >= 0; --i)
			{
				System.Collections.Generic.List<LevelAction> actions = controlPoints[i].GetLevelActions();
				foreach (LevelAction action in actions)
				{
					if (action is LevelAction_Checkpoint)
					{
						return (GetFurthestControlPointPassed() > i);
					}
				}
			}

		}
		else
		{
			System.Collections.Generic.List<GameSpline> allSplines = PatrolManager.GetInstance().GetAllGameSplines();
			for (int i = allSplines.Count - 1; i >= 0; --i)
			{
				System.Collections.Generic.List<GameSplineControlPoint> controlPoints = allSplines[i].GetControlPoints();
				for (int j = controlPoints.Count - 1; j >= 0; --j)
				{
					System.Collections.Generic.List<LevelAction> actions = controlPoints[j].GetLevelActions();
					for (int actionsIter = 0; actionsIter < actions.Count; ++actionsIter)
					{
						if (actions[actionsIter] is LevelAction_Checkpoint)
						{
							int a_iControlPointIndex = j;

							// If the tracked spline is not in the list, it is treated as index 0.
							int a_iCurrentSplineIndex = 0;
							for(int splineIter = 0; splineIter < allSplines.Count; ++splineIter)
							{
								if (allSplines[splineIter] == this.m_Spline)
								{
									a_iCurrentSplineIndex = splineIter;
									break;
								}
							}

							if(a_iCurrentSplineIndex > i 
								|| (a_iCurrentSplineIndex == i && this.GetFurthestControlPointPassed() >= a_iControlPointIndex))
							{
								return true;
							}
							else
							{
								return false;
							}
						}
					}
				}
			}
		}
		return false;
	}
}
