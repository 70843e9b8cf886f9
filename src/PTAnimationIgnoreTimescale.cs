/*
 * Keeps a legacy Animation playing while Time.timeScale is below 1 by advancing each enabled
 * AnimationState by RealTime.deltaTime every frame, then marking the listed UI Images dirty so
 * they redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTAnimationIgnoreTimescale : MonoBehaviour
{
	protected Animation			m_anim;
	protected float				time					= 0f;
	protected int 				state					= 0;
	
	[SerializeField]
	protected Image[] 			m_animatedImages;
	[SerializeField]
	protected bool 				m_loop					= false;
	[SerializeField]
	protected float 			m_loopToTime			= 0f;
	
	void Awake()
	{
		m_anim = GetComponent<Animation>();
	}

	void Update()
	{        
        if ( Time.timeScale < 1 && m_anim != null )
        {
            foreach ( AnimationState animState in m_anim )
            {
                if ( animState.enabled )
                {
                    float val = animState.time + RealTime.deltaTime;
                    // The overshoot is dropped, not wrapped: with length 2, time 1.98 and a step
                    // of 0.05, val is 2.03 and jumps to m_loopToTime.
                    if ( m_loop && val > animState.length )
                        val = m_loopToTime;

                    animState.time = val;
                }
            }
            
            // check animated images
            if ( m_animatedImages != null )
            {
                for ( int i = 0; i < m_animatedImages.Length; i++)
                {
					m_animatedImages[i].SetAllDirty();
                }
			}
        }
    }
}
