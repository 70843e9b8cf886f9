/*
 * Holds inspector-assigned audio banks and registers each with the shared PTAudio instance, or
 * removes them again.
 */
using UnityEngine;


public class AudioBankSetup : MonoBehaviour {

    [SerializeField]
    private PTAudioBank[] m_audioBanks;


    public void Initialize()
    {
        if (m_audioBanks != null)
        {
            foreach (PTAudioBank ab in m_audioBanks)
            {
                PTAudio.GetInstance().LoadAudioBank(ab);
            }
        }
    }

    /// <summary>
    /// Mirrors Initialize with the same array, so it undoes only banks loaded from here.
    /// </summary>
    public void Uninitialize()
    {
        if (m_audioBanks != null)
        {
            foreach (PTAudioBank ab in m_audioBanks)
            {
                PTAudio.GetInstance().UnloadAudioBank(ab);
            }
        }
    }
}
