/*
 * Moves one pooled currency icon along a two-stage path in its parent's local space. After a start
 * delay it appears and plays its spawn sound. It then bursts out to a random point near the source
 * and is pulled to the destination, fading in and out. It returns itself to the pool when its life
 * runs out. Init sets up the path, timing and sound and runs a zero-length step, and Update then
 * advances it every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICurrencySpewInstance : PTPoolable
{
    public enum SpawnSound
    {
        None = 0,
        Regular2D,
        Heavy3D,
    }

    const string AUDIO_BANK_PREFIX = "UI_";
    public Image m_Image;
    private Vector3 m_localSrc;
    private Vector3 m_localDst;
    private Vector3 m_localMid;
    private float m_lifeOriginal;
    private float m_lifeRemaining;
    private float m_rate;
    private float m_delay;
    private ECurrencyType m_currecyType;
    private SpawnSound m_spawnSoundMode;
    private AudioSource m_audioSrc;
    float m_audioPitch = 1f;

    public void Init(Vector3 worldSrc, Vector3 worldDst, ECurrencyType type, float delay, float life, SpawnSound spawnSound, float audioPitch)
    {
        // Despite the parameter names, the points arrive already in the parent's local space from
        // UICurrencySpew and are stored as they are.
        m_localSrc = worldSrc;
        m_localDst = worldDst;
        // The mid point lies 37.5 to 150 units from the source in a random direction, so icons
        // scatter before being pulled in.
        float mag = (UnityEngine.Random.Range(0.25f, 1f)) * 150f;
        float ang = UnityEngine.Random.Range(0f, 2f * Mathf.PI);
        Vector3 offset = Vector3.zero;
        offset.x = Mathf.Sin(ang) * mag;
        offset.y = Mathf.Cos(ang) * mag;
        m_localMid = worldSrc + offset;
        m_delay = delay;
        // Clamped to 0.01 so the life fraction in Process never divides by zero.
        m_lifeOriginal = Mathf.Max(0.01f, life);
        m_lifeRemaining = m_lifeOriginal;
        // Life drains 1 to 2 times as fast as the time step, so a life of 1 ends after 0.5 to 1
        // time units once the delay is over.
        m_rate = UnityEngine.Random.Range(1.0f, 2.0f);
        m_Image.sprite = UIIcons.GetInstance().GetCurrencyIcon(type);
        m_Image.enabled = false;
        m_spawnSoundMode = spawnSound;
        m_currecyType = type;
        m_audioPitch = audioPitch;

        // Parked off to the side, with the image hidden, until the delay elapses.
        transform.localPosition = new Vector3(-100, -100, 0);
        transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f));
        // With delay 0, Process(0) leaves m_delay at 0 rather than below it, so even the first
        // icon appears on its first Update, not here.
        Process(0);
    }

    private void Update()
    {
        float ts = RealTime.deltaTime;
        Process(ts);
    }

    private void Process(float timeStep)
    {
        // Two phases. While m_delay is not negative, only the delay counts down; the frame it goes
        // negative shows the image and plays the sound, and movement begins on the next frame.
        if (m_delay >= 0f)
        {
            m_delay -= timeStep;
            if (m_delay < 0f)
            {
                m_Image.enabled = true;
                string audioID = string.Empty;
                switch (m_spawnSoundMode)
                {
                case SpawnSound.None:
                    // no sound
                    break;
                case SpawnSound.Regular2D:
                    {
                        audioID = AUDIO_BANK_PREFIX + "Spew_" + m_currecyType.ToString();
                        // The regular sound goes through a returned source so the per-icon pitch
                        // can be set. The heavy finish uses Play2D at its default pitch.
                        m_audioSrc = PTAudio.GetInstance().Play(audioID, Vector3.zero, 1f, false, transform, true);
                        if (null != m_audioSrc)
                        {
                            m_audioSrc.pitch = m_audioPitch;
                        }
                    }
                    break;
                case SpawnSound.Heavy3D:
                    {
                        audioID = AUDIO_BANK_PREFIX + "Spew_Finish";
                        PTAudio.GetInstance().Play2D(audioID, 1f);
                    }
                    break;
                }
            }
        }
        else
        {
            m_lifeRemaining -= (timeStep * m_rate);
            if (m_lifeRemaining <= 0)
            {
                PTPoolManager.ReturnToPool(this.gameObject);
                return;
            }

            // fromEnd runs from 0 to 1 over the life. The burst completes at fromEnd 0.5, while
            // the pull starts at 0.35 and completes near 0.995. At fromEnd 0.5 the pull is
            // smoothstep(0.2325), about 0.14.
            float fromStart = m_lifeRemaining / m_lifeOriginal;
            float fromEnd = Mathf.Clamp01(1f-fromStart);
            float burstProgress = PTMath.EaseIn(Mathf.Clamp01(fromEnd * 2f));
            float pullProgress = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((fromEnd - 0.35f) * 1.55f));

            Vector3 worldPos = Vector3.Lerp(m_localSrc, m_localMid, burstProgress);
            worldPos = Vector3.Lerp(worldPos, m_localDst, pullProgress);
            transform.localPosition = worldPos;

            // Alpha ramps in over the first 10% of life and out over the last 10%: fromStart
            // values of 0.95 and 0.05 both give 0.5.
            float fade = 1f;
            if (fromStart < 0.1f)
            {
                fade = fromStart / 0.1f;
            }
            if (fromStart > 0.9f)
            {
                fade = (1f - fromStart) / 0.1f;
            }

            if (null != m_Image)
            {
                Color color = m_Image.color;
                color.a = fade;
                m_Image.color = color;
            }
        }
    }
}
