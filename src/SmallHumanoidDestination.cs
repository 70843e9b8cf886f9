using UnityEngine;

/// <summary>
/// A place small humanoids are sent to, such as a cover point; SmallHumanoidManager hands them
/// out.
/// </summary>
public interface SmallHumanoidDestination
{
	bool IsFull();

	ECoverPointGroup GetCoverPointGroup();

	void AddHumanoid(AttackableSmallHumanoid ash);

	void Release(AttackableSmallHumanoid ash);

	bool GetTargetPoint(AttackableSmallHumanoid ash, out Vector3 vPos, out Vector3 vDir);

	Vector3 SelectClosestAvailablePoint(Vector3 vPos, out bool validPointFound);

	string GetID();
}
