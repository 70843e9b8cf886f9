using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameSplinePoint 
{
	[SerializeField] public Vector3		m_vPos;
	[SerializeField] public Vector3		m_vDir;
	[SerializeField] public float		m_fDistance;
	/// <summary>
	/// A value of -1 marks a subdivided point that is not a control point.
	/// </summary>
	[SerializeField] public int			m_iControlPoint;

	public GameSplinePoint(Vector3 vPos)
	{
		m_vPos = vPos;
		m_iControlPoint = -1;
	}

	// If the result is positive, the point is in front of (above) the plane and negative is the back (below)
	public float DistanceFromPlane(Vector3 vLocalPos)
	{
		// A plane through the point facing along its direction; if the direction is zero, the
		// distances are meaningless.
		Plane plane = new Plane(m_vDir, m_vPos);
		return plane.GetDistanceToPoint(vLocalPos);
	}

	// Returns true if the point has passed this plane (in other words, the plane is potentially between the point and the camera)
	public bool PassedPlane(Vector3 vLocalPos)
	{
		Plane plane = new Plane(m_vDir, m_vPos);
		return (plane.GetDistanceToPoint(vLocalPos) > 0f);
	}
}

[System.Serializable]
public class GameSplineControlPoint : GameSplinePoint
{	
	[SerializeField] private LevelActionList m_LevelActionList;
	[SerializeField] private bool m_FlipDirection;
	[SerializeField] private KeyEventResponder m_KeyEventResponder;
	[SerializeField] private EPlayerMovementSpeed m_TargetSpeed = EPlayerMovementSpeed.Walk;


	public GameSplineControlPoint(Vector3 vPos) : base(vPos)
	{
		
	}

	public List<LevelAction> GetLevelActions()
	{
		if (m_LevelActionList == null)
		{
			m_LevelActionList = new LevelActionList();
		}
		return m_LevelActionList.GetLevelActions();
	}
		
	public EPlayerMovementSpeed GetPlayerSpeed()
	{
		return m_TargetSpeed;
	}

	public void SetPlayerSpeed(EPlayerMovementSpeed newSpeed)
	{
		m_TargetSpeed = newSpeed;
	}
		
	public bool GetDirectionFlipped()
	{
		return m_FlipDirection;
	}

	public void SetDirectionFlipped(bool flipped)
	{
		m_FlipDirection = flipped;
	}

	public KeyEventResponder GetKeyEventResponder()
	{
		if (m_KeyEventResponder == null)
		{
			m_KeyEventResponder = new KeyEventResponder();
		}
		return m_KeyEventResponder;
	}
}

/// <summary>
/// A path made of editor-placed control points, baked into subdivided points that carry cumulative
/// distances along the path.
/// </summary>
public class GameSpline : MonoBehaviour
{
	public const	float 					k_fHandleSize			= 0.75f;
	static public Color					k_FeintYellowCol			= new Color(1f, 1f, 0.2f, 0.25f);
	public		Color					k_GizmoCol				= new Color(0.8f, 0.8f, 1f);
	public		Vector3					k_vRenderOffset			= new Vector3(0f, 0.02f, 0f);
	
	[SerializeField] private float 		 	m_fLength;
	[SerializeField] private List<GameSplineControlPoint> 	m_ControlPoints		= new List<GameSplineControlPoint>();
	[SerializeField] private GameSplineSmoothing 			m_eSmoothing;
    [SerializeField] private GameSplinePoint[] 				m_aPoints			= new GameSplinePoint[0];
    /// <summary>
    /// Each control point owns this many baked points, so control point 3 maps to baked point 12
    /// when the step is 4.
    /// </summary>
    [SerializeField] private int 							m_iSubdivSteps		= 4;
    [SerializeField] private bool 							m_bSnapToGround		= true;

    // Put this in for Editor purposes only; stores the Spline as a reference in the list so we can more easily debug the paths
	[SerializeField] private string m_sSplineID = "Main";
	static public Dictionary<string, GameSpline> SplinesList = null;
	
	/// <summary>
	/// The first spline registered under an ID wins; later ones with the same ID are skipped.
	/// </summary>
	void Awake()
	{
		// Special case.
		// We don't want to have static references from Level to Level if an editor script didn't clear it.
		// Main purpose behind this is for our dev purposes during testing, so it doesn't
		// affect release performance nor the player's behaviour.
		if (SplinesList == null)
		{
			SplinesList = new Dictionary<string, GameSpline>();
		}

		if (SplinesList != null)
		{
			if (SplinesList.ContainsKey(m_sSplineID) == false)
			{
				SplinesList.Add(m_sSplineID, this);
			}
		}
	}

	static public void ClearSplines()
	{
		if (SplinesList != null)
		{
			SplinesList.Clear();
			// Set to null so the next Awake builds a fresh dictionary.
			SplinesList = null;
		}
	}
	
	public List<GameSplineControlPoint> GetControlPoints() 
	{ 
		return m_ControlPoints; 
	}
    public GameSplinePoint[] GetPoints()					{ return m_aPoints; }

    public int ControlPointToRealPoint(int iCP)
    {
        iCP = iCP * m_iSubdivSteps;
        // Clamping keeps out-of-range control indices on the first or last baked point.
        if (iCP < 0)
            iCP = 0;
        if (iCP >= m_aPoints.Length)
            iCP = m_aPoints.Length - 1;
        return iCP;
    }

    public GameSplineSample SampleAtPoint(int iPoint)
    {
        GameSplineSample sample;
        sample.vPos = transform.TransformPoint(m_aPoints[iPoint].m_vPos);
        sample.vDir = transform.TransformDirection(m_aPoints[iPoint].m_vDir);
        return sample;
    }

	public GameSplineSample SampleAtDistance(float fDistance)
    {
        GameSplineSample sample;
        // Before the start and past the end, the sample extrapolates straight along the end
        // direction; for example, distance -2 lies 2 units behind point 0.
        if (fDistance <= 0.0f)
        {
            sample.vPos = m_aPoints[0].m_vPos + (m_aPoints[0].m_vDir * fDistance);
            sample.vDir = m_aPoints[0].m_vDir;
        }
        else if (fDistance >= m_fLength)
        {
            sample.vPos = m_aPoints[m_aPoints.Length - 1].m_vPos + (m_aPoints[m_aPoints.Length - 1].m_vDir * (fDistance - m_fLength));
            sample.vDir = m_aPoints[m_aPoints.Length - 1].m_vDir;
        }
        else
        {
            int iPoint = FindPointByDistance(fDistance);
            // Fraction within the segment: distances 10 and 14 with a query of 11 give 0.25.
            float fLerp = (fDistance - m_aPoints[iPoint].m_fDistance) / (m_aPoints[iPoint + 1].m_fDistance - m_aPoints[iPoint].m_fDistance);
            sample.vPos = Vector3.Lerp(m_aPoints[iPoint].m_vPos, m_aPoints[iPoint + 1].m_vPos, fLerp);
            sample.vDir = Vector3.Lerp(m_aPoints[iPoint].m_vDir, m_aPoints[iPoint + 1].m_vDir, fLerp);
        }
        // Baked points are in local space, so results are turned into world space last.
        sample.vPos = transform.TransformPoint(sample.vPos);
        sample.vDir = transform.TransformDirection(sample.vDir);
        return sample;
    }

    public int FindPointByDistance(float fDist)
    {
        // Given a distance, find the segment it's in for interpolation
        int iMin = 0;
        // The search is over segments, so the last index is Length minus 2; it needs distances in
        // ascending order.
        int iMax = m_aPoints.Length - 2;
        while (iMin <= iMax)
        {
            int iCheck = (iMin + iMax) / 2;
            if (m_aPoints[iCheck].m_fDistance > fDist)
                iMax = iCheck - 1;
            else if (fDist > m_aPoints[iCheck + 1].m_fDistance)
                iMin = iCheck + 1;
            else
                return iCheck;
        }
        // This happens only if the distance is outside the baked range or the distances are not
        // sorted.
        return -1;
    }

    public float GetTotalLength() { return m_fLength; }

	public GameSplineControlPoint GetControlPoint(int iIdx)
	{
		if (iIdx < 0 || iIdx >= m_ControlPoints.Count)
		{
			return null;
		}
		return m_ControlPoints[iIdx];
	}

	public string GetSplineID()
	{
		return m_sSplineID;
	}

	public int GetNumSubdivSteps()
	{
		return m_iSubdivSteps;
	}
}
