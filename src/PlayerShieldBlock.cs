/*
 * One shield tap: its age, the covered NPC attack ID (-1 until set) and the charges held when it
 * was made.
 */
using UnityEngine;

public class PlayerShieldBlock
{
	public float m_fAge;

	public int m_iNPCAttackID;

    public int m_iChargesLeft;

	public PlayerShieldBlock(Vector2 vScreenPos, Vector2 vScreenDir)
	{
		this.m_fAge = 0f;
		this.m_iNPCAttackID = -1;
	}
}
