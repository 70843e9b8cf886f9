using UnityEngine;

/// <summary>
/// Plays an audio clip when the Object becomes enabled and active.
/// Ensure that the AudioBankSetup component is on the same GameObject.
/// </summary>
public class PTAudioPlayOnEnable : MonoBehaviour {
	public float volume = 1.0f;
	public string audioID;
	public bool looping = false;
	public float delay = 0;
	public int playCount = 1;

	private AudioSource audioSrc;
    private AudioBankSetup aBS;
    private float timer = 0;
    private bool audioPlayed;
	private int counter;
    
	void Awake()
    {
        aBS = GetComponent<AudioBankSetup>();
        if (aBS != null)
        {
            aBS.Initialize();
        }
		counter = 0;
    }


	void Update () {
		if (!audioPlayed) {
			timer += Time.deltaTime;
			// Strict comparison, so with delay 0 the clip still waits for the first frame with a
			// nonzero deltaTime.
			if (timer > delay) {
				audioSrc = PTAudio.GetInstance().Play(audioID, Vector3.zero, volume, looping, transform, false);
				counter++;
				audioPlayed = true;
			}
		}
	}

    void OnEnable()
    {
		// A playCount of 0 means no limit; otherwise re-enabling only re-arms playback until
		// counter reaches playCount.
		if (playCount == 0 || counter < playCount)
		{
			Reset ();
		}
    }

	void OnDestroy ()
	{
		// Only looping sounds are stopped here, so one-shot clips are left to finish after this
		// object is destroyed.
		if (PTAudio.GetInstance () != null && audioSrc != null && looping) {
			PTAudio.GetInstance().StopLoopingSound (audioSrc);
		}
	}

    private void Reset()
    {
        timer = 0;
        audioPlayed = false;
    }
}
