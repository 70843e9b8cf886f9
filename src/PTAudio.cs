/*
 * Plays pooled sound effects looked up by string ID, applying each effect's random clip, volume
 * and pitch, per-effect rate limiting, tag muting and a global mute. Effects come from the
 * inspector list at Awake and from audio banks merged in later under prefixed keys. AudioSources
 * are created on demand and reused once idle and not looping; looping ones stay reserved until
 * stopped or faded out. Update drives a shared clock for rate limits, a play-count throttle and
 * listener-volume ramps, while coroutines run volume fades and low-pass cutoff sweeps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PTAudio : MonoBehaviour
{
	public enum EUIButtonAudio
	{
		Nav = 0,
		Select = 1,
		Continue = 2,
		Back = 3,
		Denied = 4,
		SoftCurrencySpent = 5,
		HardCurrencySpent = 6,
		None = 7
	}

	/// <summary>
	/// Cutoff values, in hertz, that the low-pass sweeps settle on; a new source starts at one of
	/// them directly, chosen by m_bLowPassFilterEnabled.
	/// </summary>
	private const float k_fLowPassCutOffEnabledFrequency = 6000f;

	private const float k_fLowPassCutOffDisabledFrequency = 22000f;

	/// <summary>
	/// Sentinel meaning no override for PlayOnAudioSource; any other value, including 0, replaces
	/// the base volume.
	/// </summary>
	private const float k_fVolumeOverrideDefault = -1f;

	/// <summary>
	/// Seconds of scaled frame time since Awake, compared with each effect's LastPlayedTime to
	/// enforce MinIntervalBetween.
	/// </summary>
	private float m_fTime;

	/// <summary>
	/// Indexed by EUIButtonAudio, so the order must match the enum; None maps to an empty string,
	/// which Play rejects, so it plays nothing.
	/// </summary>
	private static string[] s_aUISoundNames = new string[8] { "UI_Nav", "UI_Select", "UI_Continue", "UI_Back", "UI_Denied", "UI_SpendSoftCurrency", "UI_SpendHardCurrency", string.Empty };

	/// <summary>
	/// Throttle read through CheckAudioCount and raised by AddToAudioCount, while Update lowers the
	/// count by one every m_AudioResetTimer seconds. With 5 and 2 s, after five adds
	/// CheckAudioCount reports false until about 2 s later.
	/// </summary>
	public int m_MaxAudioCount = 5;

	public float m_AudioResetTimer = 2f;

	private int m_AudioCount;

	private float m_fAudioTimer;

	private static PTAudio s_Instance = null;

	public List<PTSoundEffect> m_Sounds = new List<PTSoundEffect>();

	/// <summary>
	/// Every playable effect by key: inspector effects under their ID, bank effects under bank
	/// name, underscore, ID.
	/// </summary>
	private SortedDictionary<string, PTSoundEffect> m_Dict = new SortedDictionary<string, PTSoundEffect>();

	private SortedDictionary<string, PTAudioBank> m_LoadedAudioBanks = new SortedDictionary<string, PTAudioBank>();

	/// <summary>
	/// Every AudioSource this component created; GetSource hands out the first idle, non-looping
	/// one.
	/// </summary>
	private List<AudioSource> m_Sources = new List<AudioSource>();

	/// <summary>
	/// Looping sources currently reserved; StopLoopingSound and FadeDownOverTime remove them after
	/// clearing loop so the pool can reuse them.
	/// </summary>
	private List<AudioSource> m_LoopingAudioSourceList = new List<AudioSource>();

	/// <summary>
	/// Per-source record of base pitch and volume plus any pending fade-up coroutine, matched by
	/// AudioSource reference.
	/// </summary>
	private List<PTStoredAudioValues> m_StoredAudioValues = new List<PTStoredAudioValues>();

	/// <summary>
	/// Filled by OnEnterPause and emptied by OnExitPause.
	/// </summary>
	private List<AudioSource> m_PausedAudio = new List<AudioSource>();

	private static TalroLor s_Log = null;

	/// <summary>
	/// Multiplier applied to every AudioListener.volume set through SetAudioListenerVolume.
	/// </summary>
	private static float s_fMasterVolume = 1f;

	private static bool s_bSFXMuted = false;

	private bool m_bLowPassFilterEnabled;

	private bool m_bListenerVolIncrease;

	private bool m_bListenerVolDecrease;

	/// <summary>
	/// Ramp state: Update moves the current value toward the target at one unit per second while
	/// the matching flag is set.
	/// </summary>
	private float m_fTargetListenerVolume = 1f;

	private float m_fCurrentListenerVolume = 1f;

	/// <summary>
	/// Tags whose effects the Play overloads skip and whose tracked sources are muted.
	/// </summary>
	private List<string> m_mutedTags = new List<string>();

	/// <summary>
	/// Sources started with a tagged effect, each listed once, so tag muting can reach sounds
	/// already playing.
	/// </summary>
	private List<TaggedAudioSource> m_taggedAudioSources = new List<TaggedAudioSource>();

	/// <summary>
	/// Running cutoff sweep per filter, so a new sweep can stop the old one first.
	/// </summary>
	private Dictionary<AudioLowPassFilter, Coroutine> m_LowPassSweeps = new Dictionary<AudioLowPassFilter, Coroutine>();

	public static PTAudio GetInstance()
	{
		return s_Instance;
	}

	private void Awake()
	{
		// The first instance to wake becomes the one GetInstance returns; later instances still
		// build their own table. SortedDictionary.Add throws on a duplicate key, so two inspector
		// effects sharing an ID fail here.
		if (s_Log == null)
		{
			s_Log = TalroLor.Create("PTAudio");
		}
		if (s_Instance == null)
		{
			s_Instance = this;
		}
		m_Dict.Clear();
		foreach (PTSoundEffect sound in m_Sounds)
		{
			sound.LastPlayedTime = 0f;
			m_Dict.Add(sound.ID, sound);
		}
		// With the clock and every LastPlayedTime at 0, an effect with MinIntervalBetween 0 can
		// play at once, while one with 0.5 waits until 0.5 s after Awake.
		m_fTime = 0f;
		m_LoopingAudioSourceList.Clear();
		m_StoredAudioValues.Clear();
	}

	private void Update()
	{
		// Time.deltaTime is scaled, so with timeScale 0 this clock stops and rate-limited effects
		// cannot replay until time resumes.
		m_fTime += Time.deltaTime;
		Update_AudioSourceTransforms();
		m_fAudioTimer += Time.deltaTime;
		// One throttle slot is freed per interval rather than resetting the count, so a burst
		// drains gradually.
		if (m_fAudioTimer > m_AudioResetTimer)
		{
			if (m_AudioCount > 0)
			{
				m_AudioCount--;
			}
			m_fAudioTimer = 0f;
		}
		if (m_bListenerVolIncrease)
		{
			Update_IncreaseListenerVolume();
			// One frame's step can pass the target, so the value is snapped to it and the ramp
			// ends.
			if (m_fCurrentListenerVolume >= m_fTargetListenerVolume)
			{
				m_fCurrentListenerVolume = m_fTargetListenerVolume;
				SetAudioListenerVolume(m_fCurrentListenerVolume);
				m_bListenerVolIncrease = false;
			}
		}
		if (m_bListenerVolDecrease)
		{
			Update_DecreaseListenerVolume();
			// Same snap for the downward ramp.
			if (m_fCurrentListenerVolume <= m_fTargetListenerVolume)
			{
				m_fCurrentListenerVolume = m_fTargetListenerVolume;
				SetAudioListenerVolume(m_fCurrentListenerVolume);
				m_bListenerVolDecrease = false;
			}
		}
	}

	private void Update_Pitch(float timeScale)
	{
		if ((bool)Game.GetInstance() && (bool)Game.GetInstance().GetPlayer() && Game.GetInstance().GetPlayer().IsInMeleeMode())
		{
			foreach (PTStoredAudioValues storedAudioValue in m_StoredAudioValues)
			{
				if ((bool)storedAudioValue.audioSrc && !storedAudioValue.audioSrc.bypassEffects)
				{
					storedAudioValue.audioSrc.pitch = storedAudioValue.pitch * timeScale;
					storedAudioValue.audioSrc.volume = storedAudioValue.volume * (1f - 2f * (1f - timeScale));
				}
			}
		}
	}

	private void Update_DecreaseListenerVolume()
	{
		// With timeScale 0 deltaTime is 0, so a fixed 0.03 s step keeps the ramp moving; at one
		// unit per second, 1 to 0 takes about 1 s, or about 33 frames while paused.
		float frameTime = ((Time.deltaTime != 0f) ? Time.deltaTime : 0.03f);
		m_fCurrentListenerVolume -= 1f * frameTime;
		m_fCurrentListenerVolume = Mathf.Clamp01(m_fCurrentListenerVolume);
		SetAudioListenerVolume(m_fCurrentListenerVolume);
	}

	private void Update_IncreaseListenerVolume()
	{
		float frameTime = ((Time.deltaTime != 0f) ? Time.deltaTime : 0.03f);
		m_fCurrentListenerVolume += 1f * frameTime;
		m_fCurrentListenerVolume = Mathf.Clamp01(m_fCurrentListenerVolume);
		SetAudioListenerVolume(m_fCurrentListenerVolume);
	}

	private void Update_AudioSourceTransforms()
	{
	}

	public void PlayUIButtonSound(EUIButtonAudio uiAudio)
	{
		Play(s_aUISoundNames[(int)uiAudio], Vector3.zero);
	}

	public void Play(string strID, Vector3 vPos, bool bAlwaysPlay = false)
	{
		// bAlwaysPlay overrides the global mute but still respects a zero SFX volume in the saved
		// settings.
		if (strID == null || strID == string.Empty || (s_bSFXMuted && !bAlwaysPlay) || (bAlwaysPlay && GameData.GetInstance().GetSettings().SfxVolume == 0f))
		{
			return;
		}
		PTSoundEffect soundEffect = null;
		// Skips unknown IDs, effects under a muted tag, effects asked again sooner than
		// MinIntervalBetween after their last play, and effects with no clips.
		if (!m_Dict.TryGetValue(strID, out soundEffect) || (!string.IsNullOrEmpty(soundEffect.Tag) && m_mutedTags.Contains(soundEffect.Tag)) || !(m_fTime >= soundEffect.LastPlayedTime + soundEffect.MinIntervalBetween) || soundEffect.Sounds.Length <= 0)
		{
			return;
		}
		// Float Random.Range includes both ends; the int form excludes the max, so the index stays
		// within Sounds.
		float volume = UnityEngine.Random.Range(soundEffect.VolumeMin, soundEffect.VolumeMax);
		int soundIndex = UnityEngine.Random.Range(0, soundEffect.Sounds.Length);
		AudioSource source = GetSource(null);
		source.gameObject.transform.position = vPos;
		source.clip = soundEffect.Sounds[soundIndex];
		if (!soundEffect.ActAsMusic)
		{
			source.volume = volume;
		}
		else
		{
			source.volume = volume * PTMusic.GetMasterVolume();
		}
		if (soundEffect.BypassDoppler)
		{
			source.dopplerLevel = 0f;
		}
		else
		{
			source.dopplerLevel = 1f;
		}
		// PitchRandomness 0.1 gives a pitch between 0.9 and 1.1.
		source.pitch = 1f + UnityEngine.Random.Range(0f - soundEffect.PitchRandomness, soundEffect.PitchRandomness);
		source.maxDistance = soundEffect.MaxDistance;
		source.bypassEffects = soundEffect.BypassEffects;
		// MuteSoundEffects silences through listener volume, so always-play and music-like effects
		// ignore listener volume and stay audible.
		source.ignoreListenerVolume = ((!soundEffect.ActAsMusic) ? bAlwaysPlay : true);
		UpdateStoredAudioValues(source);
		source.Play();
		soundEffect.LastPlayedTime = m_fTime;
		if (!string.IsNullOrEmpty(soundEffect.Tag))
		{
			AddTaggedASToList(soundEffect.Tag, source);
		}
	}

	public AudioSource Play(string strID, Vector3 vPos, float fVol, bool Looping = false, Transform AudioSourceParentTransform = null, bool bBypassEffects = false)
	{
		float requestedVolume = fVol;
		if (strID == null || strID == string.Empty)
		{
			return null;
		}
		PTSoundEffect soundEffect = null;
		if (m_Dict.TryGetValue(strID, out soundEffect))
		{
			// Tagged effects obey only their tag mute; untagged effects obey the global mute,
			// except that a looping one still starts, at volume 0, so it can fade up later.
			if (!string.IsNullOrEmpty(soundEffect.Tag))
			{
				if (m_mutedTags.Contains(soundEffect.Tag))
				{
					return null;
				}
			}
			else if (s_bSFXMuted)
			{
				if (!Looping)
				{
					return null;
				}
				fVol = 0f;
			}
			if (m_fTime >= soundEffect.LastPlayedTime + soundEffect.MinIntervalBetween && soundEffect.Sounds.Length > 0)
			{
				int soundIndex = UnityEngine.Random.Range(0, soundEffect.Sounds.Length);
				AudioSource source = GetSource(AudioSourceParentTransform);
				// With a parent the source sits at the parent's origin and follows it, and vPos is
				// ignored.
				if (AudioSourceParentTransform == null)
				{
					source.gameObject.transform.position = vPos;
				}
				source.clip = soundEffect.Sounds[soundIndex];
				if (!soundEffect.ActAsMusic)
				{
					source.volume = fVol;
				}
				else
				{
					source.volume = fVol * PTMusic.GetMasterVolume();
				}
				// Example: fVol 0.8 and a drawn scale of 0.5 give 0.4 on the source and as
				// requestedVolume; for ActAsMusic the source also takes the music master volume
				// but requestedVolume does not.
				float volumeScale = UnityEngine.Random.Range(soundEffect.VolumeMin, soundEffect.VolumeMax);
				source.volume *= volumeScale;
				requestedVolume *= volumeScale;
				if (soundEffect.BypassDoppler)
				{
					source.dopplerLevel = 0f;
				}
				else
				{
					source.dopplerLevel = 1f;
				}
				source.pitch = 1f + UnityEngine.Random.Range(0f - soundEffect.PitchRandomness, soundEffect.PitchRandomness);
				source.maxDistance = soundEffect.MaxDistance;
				source.bypassEffects = soundEffect.BypassEffects;
				source.ignoreListenerVolume = soundEffect.ActAsMusic;
				source.loop = Looping;
				source.playOnAwake = Looping;
				// Overwrites the effect's BypassEffects, so the argument decides.
				source.bypassEffects = bBypassEffects;
				source.Play();
				soundEffect.LastPlayedTime = m_fTime;
				IEnumerator iEnumerator = null;
				// The fade-up waits 0.4 s, then rises one unit per second from 0 toward
				// requestedVolume; its enumerator is stored so FadeOutLoopingSound can cancel it.
				if (s_bSFXMuted && Looping)
				{
					iEnumerator = FadeUpOverTime(source, 1f, source.volume, requestedVolume, 0.4f);
					StartCoroutine(iEnumerator);
				}
				UpdateStoredAudioValues(source, requestedVolume, iEnumerator);
				// Loop stays set, which GetSource treats as reserved until a stop or fade clears
				// it.
				if (Looping)
				{
					m_LoopingAudioSourceList.Add(source);
				}
				if (!string.IsNullOrEmpty(soundEffect.Tag))
				{
					AddTaggedASToList(soundEffect.Tag, source);
				}
				return source;
			}
		}
		return null;
	}

	public void PlayOnAudioSource(AudioSource ASToUse, string strID, float fVol, float volumeOverride = k_fVolumeOverrideDefault)
	{
		if (null == ASToUse)
		{
			return;
		}
		float requestedVolume = fVol;
		PTSoundEffect soundEffect = null;
		// Plays on a source the caller owns, after the tag-mute, rate-limit and clip-count checks.
		if (m_Dict.TryGetValue(strID, out soundEffect) && (string.IsNullOrEmpty(soundEffect.Tag) || !m_mutedTags.Contains(soundEffect.Tag)) && m_fTime >= soundEffect.LastPlayedTime + soundEffect.MinIntervalBetween && soundEffect.Sounds.Length > 0)
		{
			int soundIndex = UnityEngine.Random.Range(0, soundEffect.Sounds.Length);
			ASToUse.clip = soundEffect.Sounds[soundIndex];
			// Example: override 0.5 with a drawn scale of 0.8 gives 0.4; an override also skips
			// the music master scaling.
			if (volumeOverride != k_fVolumeOverrideDefault)
			{
				ASToUse.volume = volumeOverride;
			}
			else if (!soundEffect.ActAsMusic)
			{
				ASToUse.volume = fVol;
			}
			else
			{
				ASToUse.volume = fVol * PTMusic.GetMasterVolume();
			}
			float volumeScale = UnityEngine.Random.Range(soundEffect.VolumeMin, soundEffect.VolumeMax);
			ASToUse.volume *= volumeScale;
			requestedVolume *= volumeScale;
			if (soundEffect.BypassDoppler)
			{
				ASToUse.dopplerLevel = 0f;
			}
			else
			{
				ASToUse.dopplerLevel = 1f;
			}
			ASToUse.pitch = 1f + UnityEngine.Random.Range(0f - soundEffect.PitchRandomness, soundEffect.PitchRandomness);
			ASToUse.maxDistance = soundEffect.MaxDistance;
			ASToUse.bypassEffects = soundEffect.BypassEffects;
			ASToUse.ignoreListenerVolume = soundEffect.ActAsMusic;
			ASToUse.loop = false;
			ASToUse.playOnAwake = false;
			ASToUse.Play();
			soundEffect.LastPlayedTime = m_fTime;
			// Drops any earlier tag record for this source first, since AddTaggedASToList ignores
			// a source already listed and the old tag would stay in force.
			TryRemoveASFromTaggedAudioSources(ASToUse);
			if (!string.IsNullOrEmpty(soundEffect.Tag))
			{
				AddTaggedASToList(soundEffect.Tag, ASToUse);
			}
			UpdateStoredAudioValues(ASToUse);
		}
	}

	public void Play2D(string strID, float fVol = 1f)
	{
		// Goes through the overload that returns a source, so its global-mute and tag rules apply.
		Play(strID, Vector3.zero, fVol);
	}

	public void Play(AudioClip clip, Vector3 vPos, float fVol = 1f, float fMaxDistance = 200f, bool bBypassEffects = false)
	{
		// Plays a raw clip outside the effect table, with no rate limit, tag or always-play
		// handling, only the global mute. dopplerLevel and ignoreListenerVolume keep whatever the
		// pooled source last had.
		if (!s_bSFXMuted)
		{
			AudioSource source = GetSource(null);
			source.gameObject.transform.position = vPos;
			source.clip = clip;
			source.volume = fVol;
			source.pitch = 1f;
			source.maxDistance = fMaxDistance;
			source.bypassEffects = bBypassEffects;
			source.Play();
			UpdateStoredAudioValues(source);
		}
	}

	public void StopLoopingSound(string soundID)
	{
		PTSoundEffect soundEffect = null;
		if (!m_Dict.TryGetValue(soundID, out soundEffect))
		{
			return;
		}
		bool found = false;
		AudioSource audioSource = null;
		// Stops only the first reserved source whose clip is any of this effect's clips; call
		// again to stop another instance.
		foreach (AudioSource loopingAudioSource in m_LoopingAudioSourceList)
		{
			AudioClip[] sounds = soundEffect.Sounds;
			foreach (AudioClip other in sounds)
			{
				// The bool test skips destroyed sources.
				if ((bool)loopingAudioSource && loopingAudioSource.clip.Equals(other))
				{
					audioSource = loopingAudioSource;
					found = true;
					break;
				}
			}
			if (found)
			{
				break;
			}
		}
		if (found)
		{
			audioSource.Stop();
			audioSource.loop = false;
			// Reparenting under this object detaches the source from the transform it followed, so
			// it is not destroyed with that object and returns to the pool origin; clearing loop
			// lets GetSource reuse it.
			audioSource.transform.parent = base.transform;
			audioSource.transform.localPosition = Vector3.zero;
			m_LoopingAudioSourceList.Remove(audioSource);
		}
	}

	public void StopLoopingSound(AudioSource src)
	{
		if (!(null == src))
		{
			AudioSource audioSource = null;
			// Matches by reference against the reserved list, so a source not started as looping
			// through Play is ignored.
			foreach (AudioSource loopingAudioSource in m_LoopingAudioSourceList)
			{
				if (loopingAudioSource.Equals(src))
				{
					audioSource = loopingAudioSource;
					break;
				}
			}
			if (!(null == audioSource))
			{
				audioSource.Stop();
				audioSource.loop = false;
				audioSource.transform.parent = base.transform;
				audioSource.transform.localPosition = Vector3.zero;
				m_LoopingAudioSourceList.Remove(audioSource);
			}
		}
	}

	public void FadeOutLoopingSound(AudioSource src)
	{
		if (null == src)
		{
			return;
		}
		AudioSource audioSource = null;
		IEnumerator pendingFadeUp = null;
		foreach (AudioSource loopingAudioSource in m_LoopingAudioSourceList)
		{
			if (loopingAudioSource.Equals(src))
			{
				audioSource = loopingAudioSource;
				break;
			}
		}
		if (null == audioSource)
		{
			return;
		}
		// The pending fade-up, if any, is handed to the fade-down to stop; otherwise both would
		// change the volume at once.
		foreach (PTStoredAudioValues storedAudioValue in m_StoredAudioValues)
		{
			if (storedAudioValue.audioSrc == src)
			{
				pendingFadeUp = storedAudioValue.iEnum;
				break;
			}
		}
		audioSource.transform.parent = base.transform;
		// At 2 per second a source at 0.6 reaches 0 in about 0.3 s; it stays in the looping list
		// with loop set until then, so GetSource cannot hand it out mid-fade.
		StartCoroutine(FadeDownOverTime(audioSource, 2f, audioSource.volume, 0f, pendingFadeUp));
	}

	private IEnumerator FadeDownOverTime(AudioSource src, float fadeRate, float startVolume, float endVolume, IEnumerator iEnum)
	{
		if ((bool)src)
		{
			if (iEnum != null)
			{
				// StopCoroutine with the same enumerator that was passed to StartCoroutine halts
				// that fade-up.
				StopCoroutine(iEnum);
			}
			while (src.volume > endVolume)
			{
				src.volume -= fadeRate * Time.deltaTime;
				yield return null;
			}
			// Clearing loop and leaving the looping list returns the source to the pool.
			src.Stop();
			src.loop = false;
			src.transform.localPosition = Vector3.zero;
			m_LoopingAudioSourceList.Remove(src);
		}
	}

	private IEnumerator FadeUpOverTime(AudioSource src, float fadeRate, float startVolume, float endVolume, float delay)
	{
		if ((bool)src)
		{
			// Waits delay seconds of scaled time, then rises by fadeRate per second until it
			// reaches endVolume.
			yield return new WaitForSeconds(delay);
			while (src.volume < endVolume)
			{
				src.volume += fadeRate * Time.deltaTime;
				yield return null;
			}
		}
	}

	public AudioSource GetSource(Transform ParentTransform)
	{
		int count = m_Sources.Count;
		for (int i = 0; i < count; i++)
		{
			// A source is reusable when alive, not playing and not looping; the first such one
			// wins.
			if ((bool)m_Sources[i] && !m_Sources[i].isPlaying && !m_Sources[i].loop)
			{
				m_Sources[i].transform.parent = ((ParentTransform == null) ? base.transform : ParentTransform);
				m_Sources[i].transform.localPosition = Vector3.zero;
				// Reuse clears the previous tag link and any mute that tag muting set.
				TryRemoveASFromTaggedAudioSources(m_Sources[i]);
				m_Sources[i].mute = false;
				return m_Sources[i];
			}
		}
		// The name uses the pool size before the add, giving Source_0, Source_1 and so on.
		GameObject sourceObject = new GameObject("Source_" + count);
		sourceObject.transform.parent = ((ParentTransform == null) ? base.transform : ParentTransform);
		sourceObject.transform.localPosition = Vector3.zero;
		AudioSource audioSource = sourceObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
		audioSource.minDistance = 10f;
		audioSource.maxDistance = 150f;
		AudioLowPassFilter audioLowPassFilter = sourceObject.AddComponent<AudioLowPassFilter>();
		// New sources take the current filter state directly, without a sweep.
		audioLowPassFilter.cutoffFrequency = ((!m_bLowPassFilterEnabled) ? 22000 : 6000);
		m_Sources.Add(audioSource);
		return audioSource;
	}

	public void UpdateStoredAudioValues(AudioSource aSrc)
	{
		if (!(null == aSrc))
		{
			// Matches by source reference: an existing record is refreshed, otherwise a new one is
			// added.
			int count = m_StoredAudioValues.Count;
			for (int i = 0; i < count; i++)
			{
				if (m_StoredAudioValues[i].audioSrc == aSrc)
				{
					m_StoredAudioValues[i].pitch = aSrc.pitch;
					m_StoredAudioValues[i].volume = aSrc.volume;
					return;
				}
			}
			PTStoredAudioValues storedValues = new PTStoredAudioValues();
			storedValues.audioSrc = aSrc;
			storedValues.pitch = aSrc.pitch;
			storedValues.volume = aSrc.volume;
			m_StoredAudioValues.Add(storedValues);
		}
	}

	public void UpdateStoredAudioValues(AudioSource aSrc, float fVol, IEnumerator iEnum)
	{
		// An existing record takes fVol as its volume and keeps its earlier iEnum; a new record
		// takes the source's current volume and stores iEnum.
		int count = m_StoredAudioValues.Count;
		for (int i = 0; i < count; i++)
		{
			if (m_StoredAudioValues[i].audioSrc == aSrc)
			{
				m_StoredAudioValues[i].pitch = aSrc.pitch;
				m_StoredAudioValues[i].volume = fVol;
				return;
			}
		}
		PTStoredAudioValues storedValues = new PTStoredAudioValues();
		storedValues.audioSrc = aSrc;
		storedValues.pitch = aSrc.pitch;
		storedValues.volume = aSrc.volume;
		storedValues.iEnum = iEnum;
		m_StoredAudioValues.Add(storedValues);
	}

	public bool CheckAudioCount()
	{
		if (m_AudioCount < m_MaxAudioCount)
		{
			return true;
		}
		return false;
	}

	public void AddToAudioCount()
	{
		m_AudioCount++;
	}

	public int GetAudioCount()
	{
		return m_MaxAudioCount;
	}

	public static void SetMasterVolume(float fVolume)
	{
		s_fMasterVolume = fVolume;
	}

	public static float GetMasterVolume()
	{
		return s_fMasterVolume;
	}

	public static void MuteSoundEffects(bool mute)
	{
		// Muting drops AudioListener volume to 0, silencing every source that does not ignore
		// listener volume, and sets the flag the Play overloads check; unmuting restores 1 times
		// master volume.
		if (mute)
		{
			s_bSFXMuted = true;
			SetAudioListenerVolume(0f);
		}
		else
		{
			s_bSFXMuted = false;
			SetAudioListenerVolume(1f);
		}
	}

	public void EnableLowPassFilter()
	{
		// The flag also sets the starting cutoff of sources created later.
		m_bLowPassFilterEnabled = true;
		UpdateAllExistingAudioLowPassFilters();
	}

	public void DisableLowPassFilter()
	{
		m_bLowPassFilterEnabled = false;
		UpdateAllExistingAudioLowPassFilters();
	}

	private void UpdateAllExistingAudioLowPassFilters()
	{
		int count = m_Sources.Count;
		for (int i = 0; i < count; i++)
		{
			// Skips destroyed entries; each live pooled source has the filter GetSource added.
			if (!m_Sources[i])
			{
				continue;
			}
			if (m_bLowPassFilterEnabled)
			{
				// Each filter sweeps on its own coroutine; toggling again before a sweep ends
				// replaces the running sweep.
				EnableLowPassFilter(m_Sources[i].gameObject.GetComponent<AudioLowPassFilter>());
			}
			else
			{
				DisableLowPassFilter(m_Sources[i].gameObject.GetComponent<AudioLowPassFilter>());
			}
		}
	}

	public void EnableLowPassFilter(AudioLowPassFilter aAudioLowPassFilter)
	{
		StartLowPassSweep(aAudioLowPassFilter, EnableLowPassFilterFreq(aAudioLowPassFilter));
	}

	public void DisableLowPassFilter(AudioLowPassFilter aAudioLowPassFilter)
	{
		StartLowPassSweep(aAudioLowPassFilter, DisableLowPassFilterFreq(aAudioLowPassFilter));
	}

	private void StartLowPassSweep(AudioLowPassFilter aAudioLowPassFilter, IEnumerator sweep)
	{
		Coroutine running;
		// TryGetValue is false for a filter never swept; otherwise the running sweep is stopped so
		// two sweeps do not push the cutoff opposite ways.
		if (m_LowPassSweeps.TryGetValue(aAudioLowPassFilter, out running) && running != null)
		{
			StopCoroutine(running);
		}
		m_LowPassSweeps[aAudioLowPassFilter] = StartCoroutine(sweep);
	}

	private IEnumerator EnableLowPassFilterFreq(AudioLowPassFilter aAudioLowPassFilter)
	{
		float rate = 16000f;
		// At 16000 Hz per second, 22000 to 6000 takes about 1 s; the last frame may overshoot, so
		// the cutoff is set exactly at the end.
		while (aAudioLowPassFilter.cutoffFrequency > k_fLowPassCutOffEnabledFrequency)
		{
			aAudioLowPassFilter.cutoffFrequency -= rate * Time.deltaTime;
			yield return null;
		}
		aAudioLowPassFilter.cutoffFrequency = k_fLowPassCutOffEnabledFrequency;
	}

	private IEnumerator DisableLowPassFilterFreq(AudioLowPassFilter aAudioLowPassFilter)
	{
		float rate = 16000f;
		while (aAudioLowPassFilter.cutoffFrequency < k_fLowPassCutOffDisabledFrequency)
		{
			aAudioLowPassFilter.cutoffFrequency += rate * Time.deltaTime;
			yield return null;
		}
		aAudioLowPassFilter.cutoffFrequency = k_fLowPassCutOffDisabledFrequency;
	}

	public void LoadAudioBank(PTAudioBank audioBank)
	{
		// A bank already loaded under the same name is ignored. Bank "Forest" with sound "Wind"
		// gives key "Forest_Wind"; Add throws if that key already exists.
		if (!m_LoadedAudioBanks.ContainsKey(audioBank.m_AudioBankName))
		{
			foreach (PTSoundEffect sound in audioBank.m_Sounds)
			{
				sound.LastPlayedTime = 0f;
				m_Dict.Add(audioBank.m_AudioBankName + "_" + sound.ID, sound);
			}
			m_LoadedAudioBanks.Add(audioBank.m_AudioBankName, audioBank);
		}
	}

	public void UnloadAudioBank(PTAudioBank audioBank)
	{
		// Removes the same prefixed keys; removing an absent key returns false without throwing.
		if (m_LoadedAudioBanks.ContainsKey(audioBank.m_AudioBankName))
		{
			foreach (PTSoundEffect sound in audioBank.m_Sounds)
			{
				m_Dict.Remove(audioBank.m_AudioBankName + "_" + sound.ID);
			}
			m_LoadedAudioBanks.Remove(audioBank.m_AudioBankName);
		}
	}

	public IDictionary<string, PTAudioBank> GetLoadedAudioBanks()
	{
		// Returns the live dictionary, not a copy.
		return m_LoadedAudioBanks;
	}

	public IDictionary<string, PTSoundEffect> GetLoadedSounds()
	{
		return m_Dict;
	}

	public void OnEnterPause()
	{
		// Pool sources are paused first, so a pooled source also on the tagged list no longer
		// reports playing and is not recorded twice; the second loop catches tagged sources the
		// caller owns.
		foreach (AudioSource source in m_Sources)
		{
			if ((bool)source && source.isPlaying)
			{
				m_PausedAudio.Add(source);
				source.Pause();
			}
		}
		foreach (TaggedAudioSource taggedAudioSource in m_taggedAudioSources)
		{
			if ((bool)taggedAudioSource.src && taggedAudioSource.src.isPlaying)
			{
				m_PausedAudio.Add(taggedAudioSource.src);
				taggedAudioSource.src.Pause();
			}
		}
	}

	public void OnExitPause()
	{
		// Each recorded source gets Play again, then the list is cleared so the next pause starts
		// empty.
		foreach (AudioSource pausedAudio in m_PausedAudio)
		{
			pausedAudio.Play();
		}
		m_PausedAudio.Clear();
	}

	public bool IsMuted()
	{
		return s_bSFXMuted;
	}

	public void IncreaseListenerVolume(float targetVolume)
	{
		// Update ramps from the current volume at one unit per second: 0.2 to 0.8 takes about 0.6
		// s.
		m_fTargetListenerVolume = targetVolume;
		m_bListenerVolIncrease = true;
	}

	public void DecreaseListenerVolume(float targetVolume)
	{
		m_fTargetListenerVolume = targetVolume;
		m_bListenerVolDecrease = true;
	}

	public void ToggleMuteTaggedAudioSources(string audioTag, bool mute)
	{
		if (m_mutedTags == null)
		{
			m_mutedTags = new List<string>();
		}
		// The muted set governs future plays; the loop below mutes or unmutes sources already
		// tracked with this tag. Unmuting a tag not listed does nothing.
		if (mute)
		{
			if (!m_mutedTags.Contains(audioTag))
			{
				m_mutedTags.Add(audioTag);
			}
		}
		else
		{
			m_mutedTags.Remove(audioTag);
		}
		foreach (TaggedAudioSource taggedAudioSource in m_taggedAudioSources)
		{
			if (taggedAudioSource.Tag == audioTag)
			{
				taggedAudioSource.src.mute = mute;
			}
		}
	}

	private void TryRemoveASFromTaggedAudioSources(AudioSource audioSourceToTryToRemove)
	{
		foreach (TaggedAudioSource taggedAudioSource in m_taggedAudioSources)
		{
			if (taggedAudioSource.src == audioSourceToTryToRemove)
			{
				// Breaking right after Remove ends the foreach before the changed list is
				// enumerated again.
				m_taggedAudioSources.Remove(taggedAudioSource);
				break;
			}
		}
	}

	private void AddTaggedASToList(string tag, AudioSource src)
	{
		if (string.IsNullOrEmpty(tag) || null == src)
		{
			return;
		}
		// A source already listed keeps its existing tag, which is why callers remove stale
		// entries first.
		foreach (TaggedAudioSource taggedAudioSource in m_taggedAudioSources)
		{
			if ((bool)taggedAudioSource.src && taggedAudioSource.src == src)
			{
				return;
			}
		}
		TaggedAudioSource newTaggedSource = new TaggedAudioSource();
		newTaggedSource.Tag = tag;
		newTaggedSource.src = src;
		m_taggedAudioSources.Add(newTaggedSource);
	}

	private static void SetAudioListenerVolume(float volume)
	{
		// Master volume scales every listener change: with master 0.5, a requested 1 becomes 0.5.
		AudioListener.volume = volume * s_fMasterVolume;
	}
}
