/*
 * Spins a saw disc whose speed ramps up or down depending on whether its large enemy is in melee,
 * and swaps to a blurred disc above a speed threshold.
 */
using UnityEngine;

public class MegaDreadSaw : MonoBehaviour
{
  public AttackableLargeEnemy m_largeEnemy = null;
  public GameObject m_disc = null;
  public GameObject m_blurredDisc = null;

  public float m_idleSpinSpeed = 720.0f;
  public float m_maxSpinSpeed = 2400.0f;

  public float m_blurSpinSpeedScale = 0.2f;
  public float m_blurSpeedThreshold = 0.8f;

  private float m_speed = 0.0f;
  private float m_angle = 0.0f;

  void LateUpdate()
  {
    bool combat = m_largeEnemy.IsInMeleeOrMeleeable();
    if (combat)
    {
      // m_speed is a 0–1 ramp that changes by 0.5 per second, so a full spin-up or spin-down takes
      // 2 s.
      m_speed = Mathf.Min(1.0f, m_speed + (Time.deltaTime * 0.5f));
    }
    else
    {
      m_speed = Mathf.Max(0.0f, m_speed - (Time.deltaTime * 0.5f));
    }

    bool useBlur = m_speed > m_blurSpeedThreshold;
    // SetActive is called only when the disc's active state actually differs.
    if (useBlur != m_blurredDisc.activeSelf)
    {
      m_blurredDisc.gameObject.SetActive(useBlur);
    }

    if (useBlur == m_disc.activeSelf)
    {
      m_disc.gameObject.SetActive(!useBlur);
    }

    if (useBlur)
    {
      // By default the blurred disc turns at a fifth of the real rate: at full speed, 2400°/s
      // becomes 480°/s. Both discs share m_angle, so switching keeps the phase.
      float spinSpeed = Mathf.Lerp(m_idleSpinSpeed, m_maxSpinSpeed, m_speed) * m_blurSpinSpeedScale;
      m_angle += spinSpeed * Time.deltaTime;
      
      // A single subtraction per frame keeps the angle near 0–360 at normal frame times.
      if (m_angle > 360.0f)
      {
        m_angle -= 360.0f;
      }

      m_blurredDisc.transform.localRotation = Quaternion.Euler(0.0f, -m_angle, 0.0f);
    }
    else
    {
      float spinSpeed = Mathf.Lerp(m_idleSpinSpeed, m_maxSpinSpeed, m_speed);
      m_angle += spinSpeed * Time.deltaTime;

      if (m_angle > 360.0f)
      {
        m_angle -= 360.0f;
      }

      m_disc.transform.localRotation = Quaternion.Euler(0.0f, -m_angle, 0.0f);
    }
  }
}
