/*
 * Pooled effect that, each time it is taken from the pool, triggers the configured camera shake
 * and plays its audio attached to its own transform.
 */
using UnityEngine;

public class CharacterEffect : PTPoolable
{
  public CharacterEffect.CameraShakeType m_cameraShakeType;
  public float m_customShakeForce;
  public float m_customShakeDuration;
  public string m_effectAudioID;

  public override void OnAllocFromPool()
  {
    // Small and Big use the manager's preset shakes, while Custom passes m_customShakeForce and
    // m_customShakeDuration.
    switch (m_cameraShakeType)
    {
      case CharacterEffect.CameraShakeType.Small:
        CameraManager.GetInstance().TriggerSmallShake();
        break;
      case CharacterEffect.CameraShakeType.Big:
        CameraManager.GetInstance().TriggerBigShake();
        break;
      case CharacterEffect.CameraShakeType.Custom:
        CameraManager.GetInstance().TriggerCustomShake(m_customShakeForce, m_customShakeDuration);
        break;
    }
    if (m_effectAudioID != null)
      PTAudio.GetInstance().Play(m_effectAudioID, Vector3.zero, 1f, false, transform, false);
  }

  /// <summary>
  /// Always true in this class; it is virtual so derived effects can report otherwise.
  /// </summary>
  public virtual bool IsFinished()
  {
    return true;
  }

  public enum CameraShakeType
  {
    Small,
    Big,
    Custom,
  }
}
