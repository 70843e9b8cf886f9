/*
 * Inspector settings for one effect, read by PTAudio when it picks a clip and configures a source.
 */
using System;
using UnityEngine;

[Serializable]
public class PTSoundEffect
{
	public string ID;

	public string Tag;

	public AudioClip[] Sounds;

	public float VolumeMin = 1f;

	public float VolumeMax = 1f;

	public float PitchRandomness;

	public float MinIntervalBetween;

	public float MaxDistance = 150f;

	public bool BypassDoppler = true;

	public bool BypassEffects;

	public bool ActAsMusic;

	/// <summary>
	/// Runtime only; PTAudio resets it on load and rate-limits against it.
	/// </summary>
	[NonSerialized]
	public float LastPlayedTime;
}
