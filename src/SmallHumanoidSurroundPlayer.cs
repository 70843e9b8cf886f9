/*
 * Destination with no slots: it always reports itself full, so FindDestination skips it, and its
 * other members return fixed values without tracking any humanoid.
 */
using UnityEngine;

/// <summary>
/// Small humanoid surround player to use when we need to encircle the player
/// </summary>
public class SmallHumanoidSurroundPlayer : SmallHumanoidDestination
{
	bool SmallHumanoidDestination.IsFull()
	{
		return true;
	}

	void SmallHumanoidDestination.AddHumanoid(AttackableSmallHumanoid ash)
	{
	}

	void SmallHumanoidDestination.Release(AttackableSmallHumanoid ash)
	{
	}

	bool SmallHumanoidDestination.GetTargetPoint(AttackableSmallHumanoid ash,
		out Vector3 vPos,
		out Vector3 vDir)
	{
		vPos = Vector3.zero;
		vDir = Vector3.zero;
		return false;
	}

	Vector3 SmallHumanoidDestination.SelectClosestAvailablePoint(Vector3 vPos, out bool validPointFound)
	{
		// Always reports a valid point at the world origin rather than a computed position.
		validPointFound = true;
		return Vector3.zero;
	}

	ECoverPointGroup SmallHumanoidDestination.GetCoverPointGroup()
	{
		return ECoverPointGroup.None;
	}

	string SmallHumanoidDestination.GetID()
	{
		// The ID is null, so FindDestinationById matches this destination only when asked for a
		// null id.
		return null;
	}
}
