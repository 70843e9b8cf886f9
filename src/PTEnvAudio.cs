/*
 * Plays an environment sound while the main camera is inside a trigger sphere sized to the audible
 * distance. A looping sound starts on entry and is stopped on exit. A repeating sound replays
 * after random gaps while the camera stays inside. Any other sound plays once per entry.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class PTEnvAudio : MonoBehaviour {
	public const float k_handleSize = 0.75f;
	public const float k_handleSpacing = 0.35f;
	
	public string envAudioID;
	public float volume = 1.0f;
	public float distance = 40.0f;
	public bool looping = true;
	public bool repeat = true;
	public bool playImmediately = false;
	public float minRepeatGap = 5.0f;
	public float maxRepeatGap = 10.0f;
	
	public static Color k_gizmoCol = new Color(0.4f, 0.0f, 1.0f, 0.3f);
	public static Color k_gizmoColBold = new Color(0.4f, 0.0f, 1.0f, 1.0f);
	
	private SphereCollider trigger;
    private AudioSource audioSrc;
    private AudioBankSetup aBS;
	private float repeatTimer = 0;
	private bool repeatActive = false;
	
	void Awake()
	{
		trigger = GetComponent<SphereCollider>();
        aBS = GetComponent<AudioBankSetup>();
        if (aBS != null)
        {
            aBS.Initialize();
        }
		trigger.isTrigger = true;
		// The radius is in local units, so it is divided by the x scale. For example, distance 40
		// at scale 2 gives radius 20, which is 40 in world space when the scale is uniform.
		trigger.radius = distance/transform.localScale.x;
		gameObject.layer = LayerHelper.GetIgnoreRaycastLayer();
		
		repeatActive=false;
		// Looping wins over repeat: when both are set, repeat is cleared and no gap timer runs.
		if (looping) {repeat=false;}
		// The first gap is drawn here, between 5 and 10 seconds with the default values.
		if (repeat) {repeatTimer = Random.Range(minRepeatGap, maxRepeatGap);}
	}
	
	void Start()
	{
		if (playImmediately)
		{
			audioSrc = PTAudio.GetInstance().Play(envAudioID, Vector3.zero, volume, looping, transform, false);
			if (audioSrc != null)
			{
				// This matches the audible range to the trigger radius.
				if (looping) {audioSrc.maxDistance = distance;}
				else if (repeat) {repeatActive=true;}
			}
		}
	}
	
	void Update() 
	{
		if (repeatActive==true) {
			repeatTimer -= Time.deltaTime;
			if (repeatTimer <= 0) {
				audioSrc = PTAudio.GetInstance().Play(envAudioID, Vector3.zero, volume, looping, transform, false);
				repeatTimer = Random.Range(minRepeatGap, maxRepeatGap);
			}
		}
	}
	
	
	void OnTriggerEnter(Collider col)
	{
		// Skips entry while a looping source is still held, so a second loop is not stacked;
		// non-looping sounds play again on every entry.
		if (col.gameObject.tag == "MainCamera" && !(looping && audioSrc != null))
		{
            audioSrc = PTAudio.GetInstance().Play(envAudioID, Vector3.zero, volume, looping, transform, false);
            if (audioSrc != null)
            {
				if (looping) {audioSrc.maxDistance = distance;}
				else if (repeat) {repeatActive=true;}
			}
		}
	}

    void OnTriggerExit(Collider col)
    {
        if (col.gameObject.tag == "MainCamera")
        {
            if (audioSrc != null)
            {
				if (looping) {
                	PTAudio.GetInstance().StopLoopingSound(audioSrc);
                	// Clearing the reference lets the next entry start a fresh loop.
                	audioSrc = null;
            	} else if (repeat) {
					repeatActive = false;
				}
			}
        }
    }

}
