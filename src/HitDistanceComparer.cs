/*
 * Orders boxed RaycastHit values by ascending distance, so Array.Sort puts the nearest hit first;
 * equal distances compare as 0.
 */
using System.Collections;
using UnityEngine;

internal class HitDistanceComparer : IComparer
{
	int IComparer.Compare(object a, object b)
	{
		RaycastHit hitA = (RaycastHit)a;
		RaycastHit hitB = (RaycastHit)b;
		if (hitA.distance > hitB.distance)
		{
			return 1;
		}
		if (hitA.distance < hitB.distance)
		{
			return -1;
		}
		return 0;
	}
}
