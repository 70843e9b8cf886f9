/*
 * Named list of sound effects that PTAudio loads under bank-prefixed keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class PTAudioBank : ScriptableObject
{
	public string m_AudioBankName = string.Empty;

	public List<PTSoundEffect> m_Sounds = new List<PTSoundEffect>();
}
