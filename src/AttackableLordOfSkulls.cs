/*
 * A large enemy variant that adds looping blood audio at each blood tank and an animated weapon
 * skull. Init wires the tank attack behaviour's shot callback, so it must run before Update. On
 * each shot the skull is hidden and reset; after two seconds Update shows it again and slides it
 * forward along local z up to 0.6.
 */
using System;
using UnityEngine;

public class AttackableLordOfSkulls : AttackableLargeEnemy
{
    private const float c_zDistanceWeaponSkull = 0.6f;
	[SerializeField]
	private float m_weaponSkullMoveForwardSpeed = 1f;
	[SerializeField]
	private GameObject m_weaponSkull;
	private float m_timerToMoveSkullForward = 0.0f;

	[SerializeField]
	private string m_BloodAudioID;
	[SerializeField]
	private GameObject[] m_BloodTanks;
	private AudioSource[] m_AudioSrcBlood;

	private BehaviourHandlerTankFaceTargetAttack m_attackBehaviour;

	protected override void Init() {
		base.Init();
		
		// Loop blood audio clip
		if (!String.IsNullOrEmpty(m_BloodAudioID) && m_BloodTanks.Length > 0) {
			m_AudioSrcBlood = new AudioSource[m_BloodTanks.Length];
			for(int i = 0; i < m_BloodTanks.Length; ++i) {
				m_AudioSrcBlood[i] = PTAudio.GetInstance().Play(m_BloodAudioID, m_BloodTanks[i].transform.position, 1.0f, true, transform);
			}
		}
		m_attackBehaviour = GetComponent<BehaviourHandlerTankFaceTargetAttack>();
		// Plain assignment replaces any callback already set.
		m_attackBehaviour.OnShotFired= OnShotFired;
	}

	public override void OnReturnToPool() {
		base.OnReturnToPool();
		
		if(m_AudioSrcBlood != null && m_BloodTanks.Length > 0) {
			foreach(AudioSource adSrc in m_AudioSrcBlood) {
				PTAudio.GetInstance().StopLoopingSound(adSrc);
			}
		}
	}



    private void OnShotFired()
    {
        m_weaponSkull.SetActive(false);
        // The reset puts z at 0, where the next slide forward starts.
        m_weaponSkull.transform.localPosition = new Vector3(0.1f, 0f, 0f);
        m_timerToMoveSkullForward = 0f;
    }

    protected override void Update()
    {
        base.Update();
        Update_WeaponSkull(Time.deltaTime);
    }

    private void Update_WeaponSkull(float timeStep)
    {
        // The timer keeps growing past two seconds, and only a shot resets it.
        m_timerToMoveSkullForward += timeStep;
        if (m_timerToMoveSkullForward > 2f)
        {
            if (!m_weaponSkull.activeSelf)
            {
                m_weaponSkull.SetActive(true);
            }

            var localPos = m_weaponSkull.transform.localPosition;

            // At a speed of 1 the skull reaches 0.6 in about 0.6 seconds, and the last frame's
            // step can carry it slightly past.
            if (localPos.z < c_zDistanceWeaponSkull)
            {
                m_weaponSkull.transform.localPosition = new Vector3(m_weaponSkull.transform.localPosition.x,
                                                                    m_weaponSkull.transform.localPosition.y,
                                                                    m_weaponSkull.transform.localPosition.z + Time.deltaTime * m_weaponSkullMoveForwardSpeed);
            }
        }
    }

    


}
