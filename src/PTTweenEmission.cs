/*
 * Sets the particle emission rate to tween progress times m_baseEmissionRate; progress 0.5 with
 * the default 10 gives 5.
 */
using UnityEngine;

[RequireComponent( typeof ( ParticleSystem ) )]
public class PTTweenEmission : PTTweenerWithCurve
{
  [SerializeField]
  private float m_baseEmissionRate = 10f;
  private ParticleSystem m_particles;

  protected override void Awake()
  {
    base.Awake();
    m_particles = GetComponent<ParticleSystem>();
  }

  protected override void OnEnable()
  {
    base.OnEnable();
    // Writes the rate on enable so it matches the current progress at once.
    ApplyValue();
  }

  protected override void ApplyValue()
  {
    m_particles.emissionRate = GetTweenValue() * m_baseEmissionRate;
  }
}
