/*
 * Data asset read by Bullet; a null AttackDefiniton makes a harmless tracer that dies at its
 * launch distance.
 */
using UnityEngine;

public class BulletDef : ScriptableObject 
{
	public AttackDef AttackDefiniton;
	public float Speed;
	public float Length;
	public float Width;
	public BulletDefRenderType RenderType;
	public Mesh RenderMesh;
	public Material RenderMtl;
	public GameObject ImpactPrefab;
}
