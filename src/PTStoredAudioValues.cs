/*
 * Per-source base pitch, volume and pending fade-up coroutine, kept by PTAudio.
 */
using System.Collections;
using UnityEngine;

public class PTStoredAudioValues
{
	public IEnumerator iEnum;

	public AudioSource audioSrc;

	public float pitch = 1f;

	public float volume = 1f;
}
