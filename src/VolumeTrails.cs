/*
 * Animates a set of trail objects after random per-trail start delays. Trigger allocates per-trail
 * timers and picks each delay. Update keeps each trail idle until its delay passes, then scales it
 * from m_minScale toward m_maxScale along a curve and feeds alpha and progress to its shader over
 * m_animationTime. Playback ends once every trail's expand timer reaches m_animationTime.
 */
using UnityEngine;

public class VolumeTrails : MonoBehaviour
{
	public bool isPlaying = false;
	private float[] m_trailExpandTimers;
	private float[] m_trailDelayTimers;
	private float[] m_delayTimes;
	
	// objects
	[SerializeField]
	private GameObject[] m_trails;
	
	// values
	[SerializeField]
	private AnimationCurve m_scale;
	[SerializeField]
	private AnimationCurve m_alpha;
	[SerializeField]
	private float m_animationTime;
	[SerializeField]
	private Vector3 m_maxScale;
	[SerializeField]
	private Vector3 m_minScale;

	[SerializeField]
	private float m_minStartDelay = 0.0f;
	[SerializeField]
	private float m_maxStartDelay = 0.0f;

	
	// Use this for initialization
	void Start () 
	{
		for(int i = 0; i < m_trails.Length; i++)
		{
			m_trails[i].renderer.material.SetVector("_EffectParams", new Vector4(0,1,0,0));
			m_trails[i].renderer.material.SetVector("_CentrePos", transform.position);
		}
	}

	public void Trigger()
	{
		isPlaying = true;
		// The timer arrays exist only after Trigger, so isPlaying must not be set true without
		// calling it.
		m_trailExpandTimers = new float[m_trails.Length];
		m_trailDelayTimers = new float[m_trails.Length];
		m_delayTimes = new float[m_trails.Length];

		for(int i = 0; i < m_trails.Length; i++)
		{
			m_trailExpandTimers[i] = 0;
			m_trailDelayTimers[i] = 0;
			// With both delays at 0, the check still needs a delay timer above 0, so the trails
			// start one frame after Trigger.
			m_delayTimes[i] = Random.Range(m_minStartDelay, m_maxStartDelay);
			m_trails[i].transform.localScale = m_minScale;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isPlaying)
		{
			bool anyPlaying = false;
			for(int i = 0; i < m_trails.Length; i++)
			{
				// A trail animates only once its delay has strictly passed, and only until its
				// expand timer reaches m_animationTime.
				if(m_trailDelayTimers[i] > m_delayTimes[i] && m_trailExpandTimers[i] < m_animationTime)
				{
					float progress = m_trailExpandTimers[i] / m_animationTime;
					
					// Curve results are clamped so the scale stays between the two bounds.
					float scaleLerp = Mathf.Clamp(m_scale.Evaluate(progress),0,1);
					Vector3 vScale = Vector3.Lerp(m_minScale, m_maxScale, scaleLerp);
					m_trails[i].transform.localScale = vScale;
					
					float alphaLerp = Mathf.Clamp(m_alpha.Evaluate(progress),0,1);
					
					m_trails[i].renderer.material.SetVector("_EffectParams", new Vector4(alphaLerp,progress,0,0));
					m_trails[i].renderer.material.SetVector("_CentrePos", transform.position);
					
					m_trailExpandTimers[i] += Time.deltaTime;
					
					// isPlaying stays true while any trail, animating or still in its delay,
					// has not finished.
					anyPlaying |= m_trailExpandTimers[i] < m_animationTime;
				}
				else
				{
					// Waiting and finished trails get the idle parameters every frame.
					m_trails[i].renderer.material.SetVector("_EffectParams", new Vector4(0,1,0,0));
					m_trails[i].renderer.material.SetVector("_CentrePos", transform.position);

					m_trailDelayTimers[i] += Time.deltaTime;
					anyPlaying |= m_trailExpandTimers[i] < m_animationTime;
				}
			}
			isPlaying = anyPlaying;
		}
	}
}
