/*
 * Switches a character between Animator-driven shooting and a legacy Animation component for
 * melee, and can fade the skeleton back to a stored pose afterwards. Awake records a pose snapshot
 * for every descendant transform. SwitchToMelee replaces the Animation component, snapshots the
 * pose and moves the object to the origin given earlier by SetMeleeOrigin. SwitchFromMelee
 * snapshots again and, when asked to blend, LateUpdate pulls each descendant toward that snapshot
 * with a weight that falls to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeleeTransform
{
	public Transform t;
	public Vector3 localPosition;
	public Vector3 localScale;
	public Quaternion localRotation;
	
	/// <summary>
	/// If t is null, the previous snapshot values are left unchanged.
	/// </summary>
	public void Capture()
	{
		if (t != null)
		{
			localPosition = t.localPosition;
			localScale = t.localScale;
			localRotation = t.localRotation;
		}	
	
	}

	public void Blend(float fWeight)
	{
		t.localPosition = Vector3.Lerp( t.localPosition, localPosition, fWeight );
		t.localScale = Vector3.Lerp( t.localScale, localScale, fWeight );
		t.localRotation = Quaternion.Slerp( t.localRotation, localRotation, fWeight );	
	}
}

public class MeleeAnimator : MonoBehaviour 
{
	protected ECharacterAnimMode 	m_eAnimMode;
	protected float					m_fAnimModeBlend;
	protected float					m_fBlendSpeed = 1.5f;
	protected Animator 				m_Animator;
	protected Animation				m_Animation;
	
	/// <summary>
	/// Filled once in Awake, in depth-first order, so children added later are never tracked.
	/// </summary>
	private List<MeleeTransform>	m_Transforms = new List<MeleeTransform >();
	private Vector3					m_vPreMeleePos;
	private Vector3					m_vMeleeOriginPos;
	private Quaternion				m_qMeleeOriginRotation;
	
	/// <summary>
	/// Requires an Animator on this object, because it is dereferenced without a check.
	/// </summary>
	public virtual void Awake()
	{
		m_Animator = GetComponent<Animator>();
		m_Animation = GetComponent<Animation>();
		
		if (m_Animation == null)
		{
			m_Animation = gameObject.AddComponent< Animation >();
		}
		
		m_eAnimMode = ECharacterAnimMode.Mecanim_Shooting;
		m_Animation.enabled = false;
		m_Animator.enabled = true;
		BuildTransformList( transform );
		
	}
	
	public void SetMeleeOrigin( Vector3 vPos, Quaternion qRot )
	{
		m_vMeleeOriginPos = vPos;
		m_qMeleeOriginRotation = qRot;
	}
	
	/// <summary>
	/// The Animation is flushed before capture, and the blend is zeroed so no fade runs into melee.
	/// Callers must use the returned component, because the earlier one is destroyed.
	/// </summary>
	public Animation SwitchToMelee( )
	{	
		FlushAnimations();
		CaptureTransforms();
		m_vPreMeleePos = transform.localPosition;
		transform.localPosition = m_vMeleeOriginPos;
		transform.localRotation = m_qMeleeOriginRotation;

		m_eAnimMode = ECharacterAnimMode.Legacy_Melee;
		m_Animator.enabled = false;
		m_Animation.enabled = true;
		m_fAnimModeBlend = 0;

		return m_Animation;	
	}	
	
	/// <summary>
	/// Any Animation reference obtained earlier becomes invalid after this call.
	/// </summary>
	public void FlushAnimations()
	{
		// Always just destroy old animations and reacquire them
		DestroyImmediate(m_Animation);
		m_Animation = gameObject.AddComponent<Animation>();
	}	
	
	public Animation GetAnimation()
	{		
		return m_Animation;		
	}	
	
	/// <summary>
	/// The snapshot holds the last melee pose. With bWithBlend, the first LateUpdate at weight 1
	/// snaps the skeleton to that pose, then the pose fades out.
	/// </summary>
	public void SwitchFromMelee( bool bWithBlend = false  )
	{
		CaptureTransforms();
		
		m_eAnimMode = ECharacterAnimMode.Mecanim_Shooting;
		m_Animator.enabled = true;
		m_Animation.enabled = false;
		m_fAnimModeBlend = bWithBlend ? 1 : 0;
	}
	
	public Vector3 GetMeleeOrigin()
	{
		return m_vMeleeOriginPos;
	}
	
	public Vector3 GetPreMeleePos()
	{
		return m_vPreMeleePos;
	}
	
	private void CaptureTransforms()
	{
		for (int i = 0; i < m_Transforms.Count; i++ )
		{
			m_Transforms[i].Capture();
		}
	}
	
	/// <summary>
	/// Each child is added before its own children, walking the whole hierarchy.
	/// </summary>
	private void BuildTransformList( Transform src )
	{
		for ( int i = 0; i < src.transform.childCount; i++ )
		{
			var set = new MeleeTransform( );
			Transform child = src.GetChild( i );
			set.t = child;
			set.Capture( );
			m_Transforms.Add( set );
			BuildTransformList( child );
		}
	}

	public virtual	void	Update	()	
	{
	}
	
	public virtual void LateUpdate()
	{
		// This runs after the Animator writes its pose, so the pose blend overrides the Animator's
		// pose. At speed 1.5 and 60 fps, the weight drops 0.025 per frame and stops after about 40
		// frames.
		if ( m_fAnimModeBlend > 0 )
		{
			for (int i = 0; i < m_Transforms.Count; i++ )
			{
				var pair = m_Transforms[i];
				var t = pair.t;
				float weight = m_fAnimModeBlend;
				t.localScale = Vector3.Lerp( t.localScale, pair.localScale,weight );
				t.localRotation = Quaternion.Slerp( t.localRotation, pair.localRotation, weight );
				t.localPosition = Vector3.Lerp( t.localPosition, pair.localPosition, weight );				
			}
			
			m_fAnimModeBlend -= Time.deltaTime * m_fBlendSpeed;
		}
	}
}
