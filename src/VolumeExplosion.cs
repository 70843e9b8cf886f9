/*
 * Plays a one-shot expanding explosion. Trigger resets the timer and scale and may turn the object
 * toward the main camera. Update then scales it from start to end size over m_expandTime while
 * feeding the fade and noise-blend curves into the shader's _EffectParams. When the time runs out,
 * the parameters return to their idle values and playback stops. Start puts the object in that
 * idle state and records its initial rotation as an offset.
 */
using UnityEngine;

public class VolumeExplosion : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve m_scale;
	[SerializeField]
	private AnimationCurve m_fade;
	[SerializeField]
	private AnimationCurve m_noiseBlend;

	[SerializeField]
	private float m_expandTime = 1.0f;
	[SerializeField]
	private float m_startScale = 0.3f;
	[SerializeField]
	private float m_endScale = 1.5f;
	[SerializeField]
	private bool m_cameraFacing = true;
	[SerializeField]
	private bool m_constrainX = true;
	[SerializeField]
	private bool m_constrainY = false;
	[SerializeField]
	private bool m_constrainZ = true;

	private Vector3 m_rotationOffset = Vector3.zero;

	public bool isPlaying = false;
	private float timer;

	// Use this for initialization
	void Start () 
	{
		
		transform.localScale = new Vector3(m_startScale, m_startScale, m_startScale);
		renderer.material.SetVector("_EffectParams", new Vector4(0,1,0,0));
		renderer.material.SetVector("_CentrePos", transform.position);
		// Recorded before any Trigger, so camera facing is relative to the authored rotation.
		m_rotationOffset = transform.rotation.eulerAngles;
	}

	public void Trigger()
	{
		isPlaying = true;
		timer = 0;

		transform.localScale = new Vector3(m_startScale, m_startScale, m_startScale);
		renderer.material.SetVector("_EffectParams", new Vector4(1,1,0,0));
		renderer.material.SetVector("_CentrePos", transform.position);

		if(m_cameraFacing)
		{
			transform.LookAt(CameraManager.GetInstance().GetMainCamera().transform.position);

			Quaternion newRot = transform.rotation;
			// Adds the authored rotation, then resets one axis to it; only the first enabled
			// constraint applies, checked in the order X, Y, Z.
			Vector3 euler = newRot.eulerAngles + m_rotationOffset;
			
			if(m_constrainX)
			{
				euler.x = m_rotationOffset.x;
			}
			else if(m_constrainY)
			{
				euler.y = m_rotationOffset.y;
			}
			else if(m_constrainZ)
			{
				euler.z = m_rotationOffset.z;
			}
			
			newRot.eulerAngles = euler;
			transform.rotation = newRot;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isPlaying)
		{
			if(timer < m_expandTime)
			{
				// Animate the scale! then the transparency!
				float scaleRatio = timer/m_expandTime;
				float scaleLerp = m_scale.Evaluate(scaleRatio);
				
				float scale = Mathf.Lerp(m_startScale, m_endScale, scaleLerp );
				Vector3 testScaleVec = new Vector3(scale, scale, scale);
				transform.localScale = testScaleVec;
				
				// Alpha
				float effectParamX = m_fade.Evaluate(scaleRatio);
				float effectParamY = m_noiseBlend.Evaluate(scaleRatio);
				renderer.material.SetVector("_EffectParams", new Vector4(effectParamX,effectParamY,0,0));
				
				// Move the effect center to the same position as our renderer for the first frame only!
				if(timer < Time.deltaTime)
					renderer.material.SetVector("_CentrePos", transform.position);
				
				timer += Time.deltaTime;
			}
			else
			{
				renderer.material.SetVector("_EffectParams", new Vector4(0,1,0,0));
				isPlaying = false;
				timer = 0;
			}
		}
	}
}
