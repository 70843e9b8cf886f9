using System.Collections;
using UnityEngine;

/// <summary>
/// Orders raycast hits by ascending distance; equal distances compare as 0, so their order is not
/// kept.
/// </summary>
internal class HitDistanceComparer : IComparer
{
	int IComparer.Compare(object a, object b)
	{
		RaycastHit raycastHit = (RaycastHit)a;
		RaycastHit raycastHit2 = (RaycastHit)b;
		if (raycastHit.distance > raycastHit2.distance)
		{
			return 1;
		}
		if (raycastHit.distance < raycastHit2.distance)
		{
			return -1;
		}
		return 0;
	}
}
