/*
 * Cover destination holding Capacity slots in a line or square grid around its transform, each
 * slot taken by at most one humanoid. Awake computes world-space slot positions. The manager calls
 * SelectClosestAvailablePoint, which remembers the chosen slot, and then AddHumanoid, which fills
 * that slot, so those calls must come in that order. Registration with SmallHumanoidManager
 * follows Start, OnEnable and OnDisable.
 */
using UnityEngine;

/// <summary>
/// Small humanoid cover point is made up of nxm points in a specified shape at the object's location
/// They are static and will be selected dynamically by Unit Manager when calculating movement
/// </summary>
public class SmallHumanoidCoverPoint : MonoBehaviour, SmallHumanoidDestination
{
	public enum EShape
	{
		Line,
		Box
	};
	public EShape Shape = new EShape();
	public int Capacity = 1;
	public ECoverPointGroup Group;
	public string ID;

	AttackableSmallHumanoid[] m_aOccupiers;
	Vector3[] m_aPositions;
	int m_iSelectedClosest = -1;
	int m_iCount = 0;

	bool SmallHumanoidDestination.IsFull()
	{
		return m_iCount >= Capacity;
	}

	ECoverPointGroup SmallHumanoidDestination.GetCoverPointGroup()
	{
		return Group;
	}

	/// <summary>
	/// Uses the slot picked by the last SelectClosestAvailablePoint call; that slot is not checked
	/// here.
	/// </summary>
	void SmallHumanoidDestination.AddHumanoid(AttackableSmallHumanoid ash)
	{
		m_aOccupiers[m_iSelectedClosest] = ash;
		m_iCount++;
	}

	void SmallHumanoidDestination.Release(AttackableSmallHumanoid ash)
	{
		for (int i = 0; i < Capacity; ++i)
		{
			if (m_aOccupiers[i] == ash)
			{
				m_aOccupiers[i] = null;
				m_iCount--;
				break;
			}
		}
	}

	bool SmallHumanoidDestination.GetTargetPoint(AttackableSmallHumanoid ash,
		out Vector3 vPos,
		out Vector3 vDir)
	{
		vPos = Vector3.zero;
		vDir = Vector3.zero;

		for (int i = 0; i < Capacity; ++i)
		{
			if (m_aOccupiers[i] == ash)
			{
				vPos = m_aPositions[i];
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Picks the free slot nearest to vPos by squared distance and stores it for AddHumanoid; when
	/// every slot is taken it returns (-1,-1,-1) with validPointFound false.
	/// </summary>
	Vector3 SmallHumanoidDestination.SelectClosestAvailablePoint(Vector3 vPos, out bool validPointFound)
	{
		m_iSelectedClosest = -1;
		float fClosestDistSq = float.MaxValue;

		for (int i = 0; i < Capacity; ++i)
		{
			if (m_aOccupiers[i] == null)
			{
				float fDistSq = (m_aPositions[i] - vPos).sqrMagnitude;
				if (fDistSq < fClosestDistSq)
				{
					m_iSelectedClosest = i;
					fClosestDistSq = fDistSq;
				}
			}
		}

		if (m_iSelectedClosest >= 0)
		{
			validPointFound = true;
			return m_aPositions[m_iSelectedClosest];
		}

		validPointFound = false;
		return new Vector3(-1, -1, -1);
	}

	string SmallHumanoidDestination.GetID()
	{
		return ID;
	}

	void Awake()
	{
		CalcPositions();
	}

	void CalcPositions()
	{
		// A Capacity below 1 is raised to 1, and the arrays are reallocated only when the size
		// changes.
		if (Capacity < 1) Capacity = 1;
		if (m_aOccupiers == null || Capacity != m_aOccupiers.Length)
		{
			m_aOccupiers = new AttackableSmallHumanoid[Capacity];
			m_aPositions = new Vector3[Capacity];
		}

		if (Shape == EShape.Line)
		{
			for (int i = 0; i < Capacity; ++i)
			{
				// Line slots are spread evenly from x=-1 to x=1 in local space; Capacity 3 gives
				// -1, 0 and 1, and Capacity 1 sits at 0.
				float fOfs = Capacity != 1 ? ((float)i) / ((float)(Capacity - 1)) : 0.5f;
				m_aPositions[i] = new Vector3(-1f + fOfs * 2f, 0, 0);
			}
		}

		if (Shape == EShape.Box)
		{
			// The grid side is the rounded square root with 1-unit spacing. Capacity 4 gives side
			// 2 and offset 1, placing slots at local (-1,-1), (0,-1), (-1,0) and (0,0) in x and z.
			int iSize = (int)(Mathf.Sqrt((float)(Capacity)) + 0.5f);
			int iIdx = 0;
			float fOfs = 0.5f * (float)iSize;
			for (int i = 0; i < iSize; ++i)
			{
				for (int j = 0; j < iSize; ++j)
				{
					if (iIdx < Capacity)
					{
						m_aPositions[iIdx] = new Vector3(-fOfs + j, 0, -fOfs + i);
						iIdx++;
					}
					else
					{
						break;
					}
				}
			}
		}

		for (int i = 0; i < Capacity; ++i)
		{
			// Positions are converted to world space once, so moving the object afterwards leaves
			// the slots where they were.
			m_aPositions[i] = transform.TransformPoint(m_aPositions[i]);
		}
	}

	void OnDrawGizmos()
	{
	}

	void Start()
	{
		SmallHumanoidManager.AddDestination(this);
	}

	/// <summary>
	/// AddDestination ignores duplicates, so registering in both Start and OnEnable adds the point
	/// only once.
	/// </summary>
	public void OnEnable()
	{
		SmallHumanoidManager.AddDestination(this);
	}

	public void OnDisable()
	{
		SmallHumanoidManager.RemoveDestination(this);
	}
}
