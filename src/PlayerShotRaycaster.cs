/*
 * Resolves a player shot by raycasting 1000 units on the player-shot layer mask and stopping at
 * the nearest enabled collider. It fills m_AttackInfo for the player's level, plus the hit point
 * and collider.
 */
using System;
using UnityEngine;

public class PlayerShotRaycaster
{
	public AttackInfo m_AttackInfo = new AttackInfo();

	public bool Fire(AttackDef atkDef, Ray r, ref RaycastHit rh, ref AttackableObject attackable)
	{
		return this.FireShot(atkDef, r, ref rh, ref attackable);
	}

	public bool FireShot(AttackDef atkDef, Ray ray, ref RaycastHit raycastHit, ref AttackableObject attackable)
	{
		atkDef.GetAttackInfo(this.m_AttackInfo, Game.GetInstance().GetPlayer().GetLevel());
		float range = 1000f;
		RaycastHit[] hits = Physics.RaycastAll(ray, range, LayerHelper.PlayerShotLayerMask());
		// RaycastAll returns hits unordered, so sorting is what makes the loop see the nearest
		// first.
		Array.Sort(hits, new HitDistanceComparer());
		for (int i = 0; i < hits.Length; i++)
		{
			RaycastHit hit = hits[i];
			GameObject gameObject = hit.collider.gameObject;
			if (hit.collider.enabled)
			{
				attackable = this.FindAttackableParent(gameObject);
				if (attackable != null)
				{
					this.m_AttackInfo.HitPos = hit.point;
					this.m_AttackInfo.HitCollider = hit.collider;
					raycastHit = hit;
					return true;
				}
				// A non-attackable hit still ends the shot and returns true, with attackable left
				// null.
				this.m_AttackInfo.HitPos = hit.point;
				this.m_AttackInfo.HitCollider = hit.collider;
				raycastHit = hit;
				return true;
			}
		}
		// With no usable hit, the point is set to the ray's end at full range.
		raycastHit.point = ray.GetPoint(range);
		return false;
	}

	private AttackableObject FindAttackableParent(GameObject objHit)
	{
		AttackableObject attackableObject = null;
		attackableObject = (objHit.GetComponent(typeof(AttackableObject)) as AttackableObject);
		if (attackableObject == null && objHit.transform.parent != null)
		{
			return this.FindAttackableParent(objHit.transform.parent.gameObject);
		}
		return attackableObject;
	}
}
