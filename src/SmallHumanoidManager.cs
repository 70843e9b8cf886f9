/*
 * Static registry that assigns small humanoids to destinations. Destinations register and
 * unregister themselves, and s_CurrentDestinations records which destination each humanoid holds.
 * FindDestination and FindDestinationById score candidates by the distance to their nearest free
 * point. They then release the humanoid's old destination, record the new one and reserve a point
 * on it. Reset clears both collections.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Small humanoid manager handles all process for the small humanoids once it is committed with the destination
/// </summary>
public class SmallHumanoidManager
{
	static List<SmallHumanoidDestination> s_Destinations = new List<SmallHumanoidDestination>();
	/// <summary>
	/// At most one destination per humanoid; RemoveHumanoid releases the destination and drops the
	/// entry.
	/// </summary>
	static Dictionary<AttackableSmallHumanoid, SmallHumanoidDestination> s_CurrentDestinations = new Dictionary<AttackableSmallHumanoid, SmallHumanoidDestination>();

	public static void Reset()
	{
		s_CurrentDestinations.Clear();
		s_Destinations.Clear();
	}

	public static void AddDestination(SmallHumanoidDestination dest)
	{
		if (!s_Destinations.Contains(dest))
		{
			s_Destinations.Add(dest);
		}
	}

	public static void RemoveDestination(SmallHumanoidDestination dest)
	{
		if (s_Destinations.Contains(dest))
		{
			s_Destinations.Remove(dest);
		}
	}

	public static void RemoveHumanoid(AttackableSmallHumanoid ash)
	{
		if (s_CurrentDestinations.ContainsKey(ash))
		{
			s_CurrentDestinations[ash].Release(ash);
			s_CurrentDestinations.Remove(ash);
		}
	}

	public static SmallHumanoidDestination FindDestination(
		AttackableSmallHumanoid ash,
		EDestination eDest,
		ECoverPointGroup ePreferredGroup = ECoverPointGroup.None)
	{
		SmallHumanoidDestination pCurDest = null;
		SmallHumanoidDestination pClosestDestination = null;
		float fClosestScore = 0;
		s_CurrentDestinations.TryGetValue(ash, out pCurDest);

		Vector3 vCenter = ash.transform.position;
		// Groups from North upward are directional; None and anything below North count as
		// ungrouped.
		bool bGroupPreferred = ePreferredGroup >= ECoverPointGroup.North;
		for (int i = 0; i < s_Destinations.Count; ++i)
		{
			if (!s_Destinations[i].IsFull())
			{
				bool checkGroup = false;

				if (bGroupPreferred)
				{
					// checkGroup true means skip: with a preferred group, only that group
					// qualifies; without one, only ungrouped destinations qualify.
					checkGroup = s_Destinations[i].GetCoverPointGroup() != ePreferredGroup;
				}
				else
				{
					checkGroup = s_Destinations[i].GetCoverPointGroup() >= ECoverPointGroup.North;
				}

				if (!checkGroup)
				{
					float fScore = 0;

					bool bAvailableDest = false;
					Vector3 vPt = s_Destinations[i].SelectClosestAvailablePoint(ash.transform.position, out bAvailableDest);

					if (bAvailableDest)
					{
						// The score is 1000 minus the distance, floored at 1; a point 40 units
						// away scores 960, and one 1200 units away scores 1.
						fScore = Mathf.Max(1, 1000 - (vCenter - vPt).magnitude);
						if (ePreferredGroup != ECoverPointGroup.None && s_Destinations[i].GetCoverPointGroup() == ePreferredGroup)
						{
							fScore *= 100;
						}

						if (fScore > fClosestScore)
						{
							pClosestDestination = s_Destinations[i];
							fClosestScore = fScore;
						}
					}
					else
					{
						// A destination that reports no free point despawns the humanoid on the
						// spot, and the loop still goes on over the remaining destinations.
						ash.DespawnNow();
					}
				}
			}
		}

		// Reassignment runs only when the winner changed, so a repeat call with the same result
		// does not reserve a second point.
		if (pClosestDestination != pCurDest)
		{
			if (pCurDest != null)
			{
				pCurDest.Release(ash);
				// When no destination was found the key is removed, so RemoveHumanoid
				// never calls Release on null.
				if (pClosestDestination != null)
				{
					s_CurrentDestinations[ash] = pClosestDestination;
				}
				else
				{
					s_CurrentDestinations.Remove(ash);
				}
			}
			else if (pClosestDestination != null)
			{
				s_CurrentDestinations.Add(ash, pClosestDestination);
			}

			if (pClosestDestination != null)
			{
				// AddHumanoid fills the slot that SelectClosestAvailablePoint picked for this
				// destination during the loop.
				pClosestDestination.AddHumanoid(ash);
			}
		}

		return pClosestDestination;
	}

	/// <summary>
	/// Same selection and bookkeeping as FindDestination, but the candidates are the destinations
	/// whose ID equals id, with no fullness or group filtering.
	/// </summary>
	public static SmallHumanoidDestination FindDestinationById(AttackableSmallHumanoid ash, string id)
	{
		SmallHumanoidDestination pCurDest = null;
		SmallHumanoidDestination pClosestDestination = null;
		float fClosestScore = 0;
		s_CurrentDestinations.TryGetValue(ash, out pCurDest);

		Vector3 vCenter = ash.transform.position;
		for (int i = 0; i < s_Destinations.Count; ++i)
		{
			if(s_Destinations[i].GetID() == id)
			{
				float fScore = 0;

				bool bAvailableDest = false;
				Vector3 vPt = s_Destinations[i].SelectClosestAvailablePoint(ash.transform.position, out bAvailableDest);

				if (bAvailableDest)
				{
					fScore = Mathf.Max(1, 1000 - (vCenter - vPt).magnitude);

					if (fScore > fClosestScore)
					{
						pClosestDestination = s_Destinations[i];
						fClosestScore = fScore;
					}
				}
				else
				{
					ash.DespawnNow();
				}
			}
		}

		if (pClosestDestination != pCurDest)
		{
			if (pCurDest != null)
			{
				pCurDest.Release(ash);
				if (pClosestDestination != null)
				{
					s_CurrentDestinations[ash] = pClosestDestination;
				}
				else
				{
					s_CurrentDestinations.Remove(ash);
				}
			}
			else if (pClosestDestination != null)
			{
				s_CurrentDestinations.Add(ash, pClosestDestination);
			}

			if (pClosestDestination != null)
			{
				pClosestDestination.AddHumanoid(ash);
			}
		}

		return pClosestDestination;
	}
}
