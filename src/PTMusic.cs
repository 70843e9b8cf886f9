using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The music player: one track at a time, cross-faded, on a kept object "[PTMusic]" made on first
/// use. A track is found by its ID in the music list, else loaded from Resources "Music/ID".
/// Track volume times the master volume (the music setting) is what plays. Fade times are the
/// seconds a change of the full range 0 to 1 takes.
/// </summary>
public class PTMusic : MonoBehaviour
{
	private const string k_objectName = "[PTMusic]";
	private const string k_resourceFolder = "Music/";
	private const float k_lowPassCutoffOn = 6000f;
	private const float k_lowPassCutoffOff = 22000f;

	private static PTMusic s_instance;
	private static float s_masterVolume = 1.0f;

	[SerializeField] private List<PTMusicData> m_musicList = new List<PTMusicData>();

	private AudioSource m_current;
	private AudioSource m_fading;
	private AudioLowPassFilter m_currentFilter;
	private AudioLowPassFilter m_fadingFilter;

	private string m_currentID = string.Empty;
	private float m_storedVolume = 1.0f;
	private float m_volume;
	private float m_targetVolume;
	private float m_volumeSpeed;
	private float m_fadingVolume;
	private float m_fadingSpeed;
	private bool m_lowPass;

	public static PTMusic GetInstance()
	{
		if ( s_instance == null )
		{
			GameObject obj = new GameObject( k_objectName );
			DontDestroyOnLoad( obj );
			s_instance = obj.AddComponent<PTMusic>();
		}
		return s_instance;
	}

	public static void SetMasterVolume( float volume )
	{
		s_masterVolume = Mathf.Clamp01( volume );
		if ( s_instance != null )
		{
			s_instance.ApplyVolumes();
		}
	}

	public static float GetMasterVolume()
	{
		return s_masterVolume;
	}

	private void Awake()
	{
		if ( s_instance == null )
		{
			s_instance = this;
		}
		m_current = CreateSource( out m_currentFilter );
		m_fading = CreateSource( out m_fadingFilter );
	}

	private AudioSource CreateSource( out AudioLowPassFilter filter )
	{
		GameObject obj = new GameObject( "MusicSource" );
		obj.transform.parent = transform;
		AudioSource source = obj.AddComponent<AudioSource>();
		source.playOnAwake = false;
		filter = obj.AddComponent<AudioLowPassFilter>();
		filter.cutoffFrequency = m_lowPass ? k_lowPassCutoffOn : k_lowPassCutoffOff;
		return source;
	}

	/// <summary>
	/// Plays the track from startTime at volume, fading the one playing out over fadeOutTime; with
	/// fadeIn the new track rises from silence over fadeInTime. An empty ID (no track was playing
	/// when the caller kept it) plays none.
	/// </summary>
	public void PlayMusic( string musicID, bool looping, float volume = 1.0f, float fadeOutTime = 1.0f, float startTime = 0.0f, bool fadeIn = false, float fadeInTime = 1.0f )
	{
		if ( string.IsNullOrEmpty( musicID ) )
		{
			return;
		}
		AudioClip clip = FindClip( musicID );

		StopCurrentMusic( fadeOutTime );

		m_currentID = musicID;
		m_storedVolume = volume;
		m_current.clip = clip;
		m_current.loop = looping;

		if ( fadeIn && fadeInTime > 0.0f )
		{
			m_volume = 0.0f;
			SetTarget( volume, fadeInTime );
		}
		else
		{
			m_volume = volume;
			m_targetVolume = volume;
			m_volumeSpeed = 0.0f;
		}
		ApplyVolumes();
		m_current.Play();
		m_current.time = startTime;
	}

	/// <summary>
	/// Fades the playing track out over fadeTime (at once for 0).
	/// </summary>
	public void StopCurrentMusic( float fadeTime )
	{
		if ( !m_current.isPlaying )
		{
			m_currentID = string.Empty;
			return;
		}

		m_fading.Stop();
		AudioSource swap = m_fading;
		m_fading = m_current;
		m_current = swap;
		AudioLowPassFilter swapFilter = m_fadingFilter;
		m_fadingFilter = m_currentFilter;
		m_currentFilter = swapFilter;

		m_fadingVolume = m_volume;
		m_fadingSpeed = ( fadeTime > 0.0f ) ? 1.0f / fadeTime : 0.0f;
		if ( m_fadingSpeed == 0.0f )
		{
			m_fading.Stop();
		}

		m_current.Stop();
		m_currentID = string.Empty;
		m_volume = 0.0f;
		m_targetVolume = 0.0f;
		m_volumeSpeed = 0.0f;
		ApplyVolumes();
	}

	/// <summary>
	/// Brings the playing track up to volume over fadeTime seconds a full range (a fade already
	/// heading higher is kept).
	/// </summary>
	public void IncreaseVolume( float volume, float fadeTime )
	{
		if ( volume > m_targetVolume )
		{
			SetTarget( volume, fadeTime );
		}
	}

	/// <summary>
	/// Brings the playing track down to volume over fadeTime seconds a full range, a fade-in still
	/// rising included.
	/// </summary>
	public void DecreaseVolume( float volume, float fadeTime )
	{
		if ( volume < m_targetVolume )
		{
			SetTarget( volume, fadeTime );
		}
	}

	/// <summary>
	/// The volume the playing track was started at, before any rise or fall.
	/// </summary>
	public float GetStoredVolume()
	{
		return m_storedVolume;
	}

	public bool IsMusicPlaying()
	{
		return m_current.isPlaying;
	}

	public string GetCurrentClipMusicID()
	{
		return m_currentID;
	}

	public float GetCurrentClipTime()
	{
		return m_current.isPlaying ? m_current.time : 0.0f;
	}

	public void EnableLowPassFilter()
	{
		SetLowPass( true );
	}

	public void DisableLowPassFilter()
	{
		SetLowPass( false );
	}

	/// <summary>
	/// Stops all music at once and drops the low-pass filter.
	/// </summary>
	public void Reset()
	{
		m_current.Stop();
		m_fading.Stop();
		m_currentID = string.Empty;
		m_storedVolume = 1.0f;
		m_volume = 0.0f;
		m_targetVolume = 0.0f;
		m_volumeSpeed = 0.0f;
		m_fadingSpeed = 0.0f;
		SetLowPass( false );
	}

	private void Update()
	{
		float step = RealTime.deltaTime;

		if ( m_volumeSpeed > 0.0f )
		{
			m_volume = Mathf.MoveTowards( m_volume, m_targetVolume, m_volumeSpeed * step );
			if ( m_volume == m_targetVolume )
			{
				m_volumeSpeed = 0.0f;
			}
		}

		if ( m_fading.isPlaying )
		{
			m_fadingVolume = Mathf.MoveTowards( m_fadingVolume, 0.0f, m_fadingSpeed * step );
			if ( m_fadingVolume <= 0.0f )
			{
				m_fading.Stop();
			}
		}

		ApplyVolumes();
	}

	private void SetTarget( float volume, float fadeTime )
	{
		m_targetVolume = Mathf.Clamp01( volume );
		if ( fadeTime > 0.0f )
		{
			m_volumeSpeed = 1.0f / fadeTime;
		}
		else
		{
			m_volume = m_targetVolume;
			m_volumeSpeed = 0.0f;
			ApplyVolumes();
		}
	}

	private void ApplyVolumes()
	{
		m_current.volume = m_volume * s_masterVolume;
		m_fading.volume = m_fadingVolume * s_masterVolume;
	}

	private void SetLowPass( bool enable )
	{
		m_lowPass = enable;
		float cutoff = enable ? k_lowPassCutoffOn : k_lowPassCutoffOff;
		m_currentFilter.cutoffFrequency = cutoff;
		m_fadingFilter.cutoffFrequency = cutoff;
	}

	private AudioClip FindClip( string musicID )
	{
		for ( int i = 0; i < m_musicList.Count; i++ )
		{
			if ( m_musicList[i].ID == musicID )
			{
				return m_musicList[i].MusicClip;
			}
		}
		return Resources.Load<AudioClip>( k_resourceFolder + musicID );
	}
}
