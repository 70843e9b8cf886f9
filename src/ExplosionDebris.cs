/*
 * Launches child debris objects as physics bodies when the explosion is allocated from the pool.
 * It then counts down each piece's life, dissolves the piece out over its last 1.25 s, and
 * restores every piece to its rest pose when the object is returned. Per-piece runtime data lives
 * in ExplosionDebrisElementState entries built from the inspector list m_Debris. IsActive reports
 * whether any piece is still alive or still has particles, and the explosion components use this
 * to decide when they are done.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Inspector settings for one debris piece; entries with no m_object are skipped.
/// </summary>
[System.Serializable]
public class ExplosionDebrisElement
{
    public float m_extraLift = 0.0f;
    public float m_forceScale = 1.0f;
    public float m_spinScale = 1.0f;
    public float m_lifeTime = 3.0f;
    public GameObject m_object = null;
}

public class ExplosionDebris : PTPoolable {
    
    public List<ExplosionDebrisElement> m_Debris = new List<ExplosionDebrisElement>();

    public List<ExplosionDebrisElementState> m_DebrisState = new List<ExplosionDebrisElementState>();

    private bool m_isInitialised = false;
    /// <summary>
    /// Recomputed every Update; true while any piece is alive or has live particles.
    /// </summary>
    private bool m_activeElements = false;
    private Vector3 m_customAdditionalDebrisVelocity = Vector3.zero;
    /// <summary>
    /// Counts frames since the last allocation and is used to stage particle start-up in Update.
    /// </summary>
    int m_frameCount = 0;
    int m_dissolveAmountPropertyId = 0;

    //PTPoolable Interface ------------------------------------
    public override void OnAllocFromPool()
    {
        base.OnAllocFromPool();

        m_dissolveAmountPropertyId = Shader.PropertyToID("_DissolveAmount");

        // State is rebuilt from m_Debris on each allocation while m_isInitialised is false.
        // Because OnReturnToPool restores each piece's transform, the pose captured below is the
        // rest pose.
        m_DebrisState.Clear();

        if (!m_isInitialised)
        {

            for (int i = 0; i < m_Debris.Count; ++i)
            {
                ExplosionDebrisElement entry = m_Debris[i];
                if (null != entry.m_object)
                {
                    ExplosionDebrisElementState state = new ExplosionDebrisElementState();
                    state.m_object = entry.m_object;
                    state.m_forceScale = entry.m_forceScale;
                    state.m_spinScale = entry.m_spinScale;
                    state.m_extraLift = entry.m_extraLift;

                    state.m_initialPos = entry.m_object.transform.localPosition;
                    state.m_initialRot = entry.m_object.transform.localRotation;
                    state.m_initialScale = entry.m_object.transform.localScale;

                    state.m_rigidBody = entry.m_object.GetComponent<Rigidbody>();
                    // The GetComponent result is used without a check, so each listed object needs
                    // a Rigidbody.
                    state.m_rigidBody.interpolation = PerformanceManager.GetPhysicsInterpolationMode();

                    state.m_particles = entry.m_object.GetComponentInChildren<ParticleSystem>();
                    state.m_renderer = entry.m_object.GetComponent<Renderer>();

                    if(state.m_renderer != null) {
                        // Each piece gets its own property block, so its dissolve value can change
                        // without touching the shared material.
                        state.m_mtlPropertyBlock = new MaterialPropertyBlock();
                        state.m_renderer.SetPropertyBlock(state.m_mtlPropertyBlock);
                    }

                    state.m_lifeTime = entry.m_lifeTime;

                    state.m_object.layer = LayerHelper.GetCorpseLayer();

                    m_DebrisState.Add(state);
                }
            }
        }

        // Set debris going
        for (int i = 0; i < m_DebrisState.Count; ++i)
        {
            ExplosionDebrisElementState state = m_DebrisState[i];

            if(state.m_rigidBody)
            {
                Vector3 vOut = state.m_object.transform.localPosition;

                // The outward direction is the piece's local offset rotated by the piece's own
                // rotation. Offsets shorter than 0.01 stay unnormalised, so such a piece gets
                // little outward push beyond lift and custom velocity.
                vOut = state.m_object.transform.TransformDirection(vOut);
                if(vOut.magnitude >= 0.01f) { // protect against low magnitude vector normalise.
                    vOut.Normalize();
                }
                vOut.y += state.m_extraLift;
                vOut += m_customAdditionalDebrisVelocity;

                // Velocities are zeroed before the impulse, so a reused piece does not carry
                // motion from its previous launch.
                state.m_rigidBody.isKinematic = false;
                state.m_rigidBody.velocity = Vector3.zero;
                state.m_rigidBody.angularVelocity = Vector3.zero;

                // For example, a unit direction (1,0,0) with m_extraLift 0.5 becomes (1,0.5,0);
                // with m_forceScale 1 and a random factor of 1, the impulse is (8,4,0).
                Vector3 force = vOut * 8.0f * state.m_forceScale * Random.Range(0.75f, 1.25f);
                state.m_rigidBody.AddForceAtPosition(force, state.m_rigidBody.transform.position, ForceMode.Impulse);

                // Each torque axis gets a random value in [-1,1], scaled by m_spinScale times 10.
                Vector3 torque = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
                torque = torque * state.m_spinScale * 10.0f;
                state.m_rigidBody.AddTorque(torque, ForceMode.Impulse);

                // Life is randomised to 75–125% of m_lifeTime, so 3 s gives 2.25 to 3.75 s.
                state.m_timeToLive = Random.Range(state.m_lifeTime * 0.75f, state.m_lifeTime * 1.25f);
                // A fade of 1.5 writes a dissolve amount of -0.5, which stays until the piece
                // enters its final 1.25 s.
                SetFadeValue(state.m_renderer, state.m_mtlPropertyBlock, 1.5f);
            }
        }
        // Restarts the staged particle start-up in Update and reports the debris as active
        // straight away.
        m_frameCount = 0;
        m_activeElements = true;
    }

    public override void OnReturnToPool()
    {
        for (int i = 0; i < m_DebrisState.Count; ++i)
        {
            ExplosionDebrisElementState state = m_DebrisState[i];
            // Reposition debris
            state.m_object.transform.localPosition = state.m_initialPos;
            state.m_object.transform.localRotation = state.m_initialRot;
            state.m_object.transform.localScale = state.m_initialScale;

            if(state.m_rigidBody)
            {
                state.m_rigidBody.isKinematic = true;
            }

            if (state.m_particles)
            {
                state.m_particles.Clear();
                state.m_particles.Stop();
            }
        }
        // Custom velocity applies to one allocation only.
        m_customAdditionalDebrisVelocity = Vector3.zero;
        base.OnReturnToPool();
    }
    //---------------------------------------------------------
    void Update()
    {
        m_activeElements = false;
 
        m_frameCount ++;

        //debris update
        for (int i = 0; i < m_DebrisState.Count; ++i)
        {
            ExplosionDebrisElementState state = m_DebrisState[i];
            state.m_timeToLive = Mathf.Max(0.0f, state.m_timeToLive - Time.deltaTime);

            if(m_frameCount == 1) {
                if(state.m_particles)
                {
                    // On frame 1 each piece's particle system is played with its object inactive
                    // and emission off. Frame 3 reactivates it and turns emission on, so particles
                    // begin two frames after launch.
                    state.m_particles.gameObject.SetActive(false);
                    state.m_particles.enableEmission = false;
                    state.m_particles.Play();
                    state.m_particles.enableEmission = false;
                }
            }
            else if(m_frameCount == 3)
            {
                if(state.m_particles)
                {
                    state.m_particles.gameObject.SetActive(true);
                    state.m_particles.enableEmission = true;
                }
            }

            // A piece keeps the debris active while it lives, and also while its particles are
            // still visible after its life has run out.
            if(state.m_timeToLive > 0.0f) {
                m_activeElements = true;
            }
            if(state.m_particles != null && state.m_particles.particleCount > 0) {
                m_activeElements = true;
            }



            float fFadeLen = 1.25f;
            // In the last 1.25 s, emission stops and the dissolve amount rises linearly: 0.5 s
            // left gives fade 0.4 and dissolve 0.6, and 0 s gives full dissolve 1.
            if (state.m_timeToLive < fFadeLen) {

                if(state.m_particles != null) {
                    state.m_particles.enableEmission = false;
                }

                SetFadeValue(state.m_renderer, state.m_mtlPropertyBlock, state.m_timeToLive / fFadeLen);
            }
        }
    }

    private void SetFadeValue(Renderer r, MaterialPropertyBlock mpb, float fade) {
        // Pieces without a renderer are skipped; every piece with a renderer had its property
        // block created at allocation.
        if(r != null) {
            mpb.SetFloat(m_dissolveAmountPropertyId, 1.0f - fade);
            r.SetPropertyBlock(mpb);
        }
    }

    public bool IsActive()
    {
        return m_activeElements;
    }
    //---------------------------------------------------------
    public void SetCustomAdditionalVelocity(Vector3 vel)
    {
        // This is read in OnAllocFromPool, so only a value set before allocation affects a launch;
        // returning to the pool resets it to zero.
        m_customAdditionalDebrisVelocity = vel;
    }
    //---------------------------------------------------------
    
}
