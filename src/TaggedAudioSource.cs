/*
 * Pairs an AudioSource with the tag PTAudio mutes it by.
 */
using UnityEngine;

public class TaggedAudioSource
{
	public AudioSource src;

	public string Tag = string.Empty;
}
