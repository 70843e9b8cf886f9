/*
 * On enable, captures the parent's reference, starts the named keyframe clip if it is found and
 * shows the renderer. Afterwards, the first frame the parent is valid and dead hides the renderer.
 */
using UnityEngine;

public class VehicleCrew : MonoBehaviour {

	public AttackableObject ParentObject;
	public PTKeyframeAnim KeyframeAnimator;
	public string AnimID;
	private AttackableObjectReference m_ParentRef;
	private bool m_bAlive;

	void Start () 
	{
	
	}

	void OnEnable()
	{
		m_ParentRef = ParentObject.Ref;
		m_bAlive = true;
		int clip = KeyframeAnimator.FindClip(AnimID, true);
		if(clip >= 0)
		{
			KeyframeAnimator.Play(clip, false);
		}
		this.renderer.enabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_bAlive && m_ParentRef.IsValid() && m_ParentRef.Attackable.IsDead())
		{
			this.renderer.enabled = false;
			m_bAlive = false;
		}
	}
}
