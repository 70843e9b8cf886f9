/*
 * Base for cameras. It tracks an active flag and a blend weight from 0 to 1 that callers read to
 * mix cameras. It also gives subclasses a one-frame entering signal through m_bActive and
 * m_bWasActive.
 */
using UnityEngine;

public class CameraBase : MonoBehaviour {

	public string m_CameraName;

	protected CameraManager m_Mgr;
	protected bool 			m_bActive;
	protected bool 			m_bWasActive;
	protected float 		m_fBlendSpeed;
	protected float			m_fBlendWeight = 1f;
		
	public virtual void Awake()
	{
		m_bWasActive = false;
	}
	
	void Start () 
	{
		m_Mgr = CameraManager.GetInstance();
	}
	
	public virtual void Process(float fTimeStep)
	{
	}
	
	/// <summary>
	/// Neutral fallback: identity orientation at the origin, 90 degree field of view, no roll.
	/// </summary>
	public virtual CameraState GetState()
	{
		CameraState r;
		r.qOrient = Quaternion.identity;
		r.vPos = Vector3.zero;
		r.fFoV = 90;
		r.fRoll = 0;
		return r;
	}
	
	public void UpdateBlendWeight(float fTimeStep)
	{
		if (m_bActive)
		{
			m_fBlendWeight = Mathf.Min(1, m_fBlendWeight+m_fBlendSpeed*fTimeStep);
		}
		else
		{
			m_fBlendWeight = Mathf.Max(0, m_fBlendWeight-m_fBlendSpeed*fTimeStep);	
		}
		
		// Because the flag is recorded here, a subclass Process sees m_bActive && !m_bWasActive
		// only if it runs after SetActive(true) and before this call.
		m_bWasActive = m_bActive;
	}

	public void SetActive(bool bActive, float fBlendTime)
	{
		m_bActive = bActive;
		
		// A zero or negative blend time snaps the weight. Otherwise the weight moves by
		// 1/fBlendTime per second, e.g. 0.5 s gives speed 2, so going from 0 to 1 takes half a
		// second of UpdateBlendWeight calls.
		if (fBlendTime<=0)
		{
			m_fBlendWeight = (bActive ? 1 : 0);
			m_fBlendSpeed = 1.0f;
		}
		else
		{
			m_fBlendSpeed = 1.0f/fBlendTime;
		}
	}
	
	public float GetBlendWeight()
	{
		return m_fBlendWeight;
	}
	
	public void SetBlendWeight(float fWeight)
	{
		m_fBlendWeight = fWeight;
	}
	
	public bool IsActive()
	{
		return m_bActive;
	}
	
}
