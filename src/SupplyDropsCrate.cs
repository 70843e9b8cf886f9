/*
 * Wraps one dropping crate: a position tweener carries the drop and a cloth animation plays on it.
 * DropIt starts the tween, IsDropped reports once the tweener is no longer moving, and Reset stops
 * the tween and returns the cloth to its idle clip.
 */
using UnityEngine;

public class SupplyDropsCrate : MonoBehaviour 
{
	[SerializeField]
	private int m_id;

	[SerializeField]
	private PTPositionTweener m_positionTweener;

	[SerializeField]
	private Animation m_clothAnim;

	public void Reset()
	{
		m_positionTweener.StopTweening();
		SetClothIdle();
	}

	public void PlayClothAnimation()
	{
		m_clothAnim.Play("Crate_Cloth_Anim");
	}

	public bool IsPlayingClothAnimation()
	{
		return m_clothAnim.isPlaying;
	}

	public void SetClothIdle()
	{
		m_clothAnim.Play("Crate_Cloth_Anim_Idle");
	}

	public void DropIt()
	{
		m_positionTweener.StartTweening();
	}
	public int ID
	{
		get {return m_id;}
	}

	public bool IsDropped()
	{
		return !m_positionTweener.IsTweening();
	}

	public PTPositionTweener GetPositionTweener()
	{
		return m_positionTweener;
	}
}
