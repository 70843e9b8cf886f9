/*
 * Serializable pairing of a string ID with a music AudioClip.
 */
using UnityEngine;

[System.Serializable]
public class PTMusicData 
{
	public string ID;
	public AudioClip MusicClip;
}
