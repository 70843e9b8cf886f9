/*
 * Plays step sounds from each foot's height above the object's origin. Step volume comes from an
 * animation curve, and the curve position rises with each step. A change of melee mode makes the
 * curve position ramp from 1 down to 0. If a foot damage definition is set, stomp damage is
 * applied about every 0.1 seconds at the advancing foot.
 */
using UnityEngine;
using System.Collections;

public class FootstepAudio : MonoBehaviour {
	
	public string m_StepDownSoundID = "Player_StepDown";
	public string m_StepUpSoundID = "Player_StepUp";
	public GameObject[] m_Feet;
		
	
	FootstepState[] m_State;

	public float m_DownThreshold = 0.15f;	
	public float m_UpThreshold = 0.3f;
	
	bool m_bMelee;

    public AttackDef m_FootImpactDamage = null;
    AttackInfo m_attackInfo = new AttackInfo();

    float m_timeBetweenDamageTicks = 0.1f; // This allows the mechs to have two sweeps at the most, if they sweep 20cm per damage tick
										// At a walking speed, that could hit twice. Running you might just pass the path twice.
    float m_timeToNextDamageTick = 0.0f;

    void Awake () {
		m_State = new FootstepState[m_Feet.Length];
		for(int i = 0; i < m_State.Length; ++i) {
			m_State[i] = new FootstepState();
		}

		m_bMelee = false;
    }
    
	[SerializeField]
	AnimationCurve m_VolumeCurve=null;
	
	float m_VolCurveStep = 0.07f;
	float m_VolCurrentProgr;
	
	int m_iAdvancingFoot = 0;
	
	void Update() {

		// A stopped timescale skips all sound and damage.
		if(Time.timeScale <= 0.0f) {
			return;
		}
		
		Vector3 Origin = transform.position;
		Player localPlayer = Game.GetInstance().GetPlayer();
		if(localPlayer != null) {
			bool meleeState = Game.GetInstance().GetPlayer().IsInMeleeMode();
			if(meleeState != m_bMelee) {
				ResetAudioToMax();
				m_bMelee = meleeState;
			}
	    
			for(int i = 0; i < m_State.Length; ++i) {
				
				float dy = m_Feet[i].transform.position.y - Origin.y;
				
				// The two thresholds give hysteresis. A foot counts as up above 0.3 and as down
				// below 0.15, and in between it keeps its state, so small jitter does not
				// retrigger sounds. Feet start as down, so the first sound is a step-up.
				if(m_State[i].m_bUp) {
				
					if( dy < m_DownThreshold ) {
						m_State[i].m_bUp = false;
						m_VolCurrentProgr += m_VolCurveStep;
						
						float vol = m_VolumeCurve.Evaluate(m_VolCurrentProgr);
						PTAudio.GetInstance().Play(m_StepDownSoundID, Origin, vol);
						// With two feet, foot 0 landing makes foot 1 the advancing foot, and foot
						// 1 landing makes foot 0 advancing.
						m_iAdvancingFoot = 1 - i;
					}
				} else {
					if( dy > m_UpThreshold ) {
						m_State[i].m_bUp = true;
						
						float vol = m_VolumeCurve.Evaluate(m_VolCurrentProgr);
						PTAudio.GetInstance().Play(m_StepUpSoundID, Origin, vol);
					}
				}
			}

            if (m_FootImpactDamage != null)
            {
                m_timeToNextDamageTick -= Time.deltaTime;
                if (m_timeToNextDamageTick < 0.0f)
                {
                    ApplyStompDamage(m_Feet[m_iAdvancingFoot].transform.position, localPlayer.GetLevel());
                    // Carrying the overshoot keeps the ticks evenly spaced. For example, -0.02
                    // becomes 0.08. The floor at zero limits a long frame to one catch-up tick.
                    m_timeToNextDamageTick = Mathf.Max(0.0f, m_timeToNextDamageTick + m_timeBetweenDamageTicks);
                }
            }
        }
    }

    void ApplyStompDamage(Vector3 footPos, int playerLevel)
    {
        if (m_FootImpactDamage != null)
        {
            m_FootImpactDamage.GetAttackInfo(m_attackInfo, playerLevel);
            m_attackInfo.HitPos = footPos;
            m_attackInfo.HitNormal = Vector3.up;

            m_attackInfo.SourceFaction = FactionType.DarkAngel;
            AttackableObjectManager.ApplyDamage(m_attackInfo, null);
        }
    }

    public void ResetAudioToMax()
	{
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(DecreaseVolProgressToZero(1.0f));
		}
	}
	
	/// <summary>
	/// With ftime of 1 the loop runs about 30 times. Each pass waits 1/30 of a second and lowers
	/// the curve position by the same amount, then the position ends at 0.
	/// </summary>
	IEnumerator DecreaseVolProgressToZero(float ftime)
	{
		m_VolCurrentProgr = 1.0f;
		
		float itt = ftime / 30.0f;
		
		for(float i = 0.0f; i < 1.0f; i += itt)
		{
			m_VolCurrentProgr -= itt;		
			yield return new WaitForSeconds(itt);
		}
		
		m_VolCurrentProgr = 0.0f;
	} 

}

class FootstepState {
	public bool m_bUp;
}
