/*
 * Receives animation events to enable effects, trigger scenery, play sounds, start missile
 * targeting or destroy itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTAnimationEventTrigger : MonoBehaviour {

    public GameObject[] m_VFX;
    public GameObject[] m_destructibles;
    NPCMissileLauncher m_Carapace;

    public List<PTAnimSFX> m_SFX = new List<PTAnimSFX>();


    // Initializing

    public void Awake() {
        m_Carapace = GetComponentInChildren<NPCMissileLauncher>();
    }
	
	
	// Animation Events
    public void ActivateVFX(int vfx) {
        // The index comes from the animation event and picks an entry in m_VFX.
        m_VFX[vfx].SetActive(true);
    }

    public void TriggerDestructable(int i) {
        AttackableSceneryItem ss = m_destructibles[i].GetComponent<AttackableSceneryItem>();

        if (ss != null)
        {
            // Passes null as the trigger argument.
            ss.Trigger(null);
        }
    }

    public void DestroyMe() {
        Destroy(gameObject);
    }

    public void AnimEventAudio(int i) {
        // Plays at Vector3.zero with the entry's volume, passing its transform too.
        PTAudio.GetInstance().Play(m_SFX[i].ID, Vector3.zero, m_SFX[i].Volume, false, m_SFX[i].transform, false);
    }

    public void WeaponFire(string str)
    {
        // Only the exact string "Carapace" starts target locking, and only when a launcher was
        // found among the children.
        if (str == "Carapace" && m_Carapace != null)
        {
            m_Carapace.BeginTargetLocking();
        }
    }
}

/// <summary>
/// Serializable so the inspector can edit m_SFX entries.
/// </summary>
[System.Serializable]
public class PTAnimSFX {

    public string ID;
    public Transform transform;
    public float Volume = 1f;

}
