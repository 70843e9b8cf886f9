/*
 * Holds the runtime data for one debris piece. ExplosionDebris fills it from an
 * ExplosionDebrisElement plus the piece's captured rest pose, its components and its randomised
 * remaining life.
 */
using UnityEngine;

public class ExplosionDebrisElementState
{
    public GameObject m_object = null;
    public float m_forceScale;
    public float m_spinScale;
    public float m_extraLift = 0.0f;
    
    public Renderer m_renderer = null;
    public MaterialPropertyBlock m_mtlPropertyBlock = null;
    public float m_lifeTime;
    public float m_timeToLive = 0.0f;

    public Vector3 m_initialPos = Vector3.zero;
    public Quaternion m_initialRot;
    public Vector3 m_initialScale;

    public ParticleSystem m_particles = null;
    public Rigidbody m_rigidBody = null;
}
