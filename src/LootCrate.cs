/*
 * A pooled pickup that arcs from the object that dropped it to a landing spot near the player's
 * path, waits there, and then flies into the player when collected. Spawn sets it up and registers
 * it with LootCrateManager. Update runs a three-state machine (Spawning, Waiting, Collecting)
 * while spinning the mesh. Collect hands the contents to ScoreData and is reached by proximity,
 * timeout, level end or a screen tap; when the fly-in ends, the crate unregisters and returns to
 * the pool.
 */
using UnityEngine;

public class LootCrate : PTPoolable
{
  const float k_fRotSpeed = 120.0f;
  const float k_fCollectRadius = 10.0f;
  const float k_fMaxWaitTime = 8.0f;
 
  public GameObject m_CrateMesh;

  enum EState
  {
    Spawning,
    Waiting,
    Collecting,
  }

  EState  m_eState;
  Vector3 m_vSrcPos;
  Vector3 m_vDstPos;

  float m_fHeight = 4.0f;
  /// <summary>
  /// Runs from 1 to 0 during both the arc and the fly-in; 1 is the start position.
  /// </summary>
  float m_fLerp = 1.0f;
  float m_fRotation;

  float m_fWaitTimer;

  InventoryItem m_Contents;

  public void Spawn( InventoryItem itm, AttackableObject spawnedBy)
  {
    m_Contents = itm;

    m_vSrcPos           = spawnedBy.transform.position;
    // The crate starts half the spawner's approximate height above the spawner's origin.
    m_vSrcPos.y        += spawnedBy.ApproxHeight * 0.5f;
    transform.position  = m_vSrcPos;
    m_vDstPos           = FindLootCrateLandingPos( m_vSrcPos );
    m_fLerp             = 1f;
    m_eState            = EState.Spawning;
    
    PTAudio.GetInstance().Play("Player_LootDrop", Vector3.zero, 1.0f, false, transform);
    
    
    LootCrateManager.Add(this);
  }

  void Update()
  {
    float fTimeStep = Time.deltaTime;
    
    Player p = Game.GetInstance().GetPlayer();
    
    switch( m_eState )
    {
      case EState.Spawning:
      {
        // The arc lasts one second, since the lerp drops by the time step. Example: at lerp 0.5
        // the crate is midway horizontally and raised by the full m_fHeight of 4, the peak of the
        // sine.
        m_fLerp = Mathf.Max(0f, m_fLerp - fTimeStep);
        if( m_fLerp <= 0f)
        {
          m_eState = EState.Waiting;
          m_fWaitTimer = 0.0f;
        }
        
        Vector3 vNewPos = Vector3.Lerp( m_vDstPos, m_vSrcPos, m_fLerp );
        vNewPos.y += Mathf.Sin( m_fLerp * Mathf.PI ) * m_fHeight;
        transform.localPosition = vNewPos;
      }
      break;

      case EState.Waiting:
      {
        // Only horizontal distance counts toward the collect radius.
        Vector3 dPos = p.GetPosition() - m_vDstPos;
        dPos.y = 0.0f;

        m_fWaitTimer += fTimeStep;
      
        bool bCollect = Game.GetInstance().GetLevelManager().IsLevelEnding();
        // Collection is forced after 8 seconds of waiting or while the level is ending.
        bCollect = bCollect || (m_fWaitTimer > k_fMaxWaitTime);
        if( dPos.magnitude < k_fCollectRadius || bCollect)
        {
          // collect
          Collect();
        }
      }
      break;

      case EState.Collecting:
      {
        // Both ends are refreshed every frame, so the crate follows the moving player and eases in
        // from wherever it is now.
        m_vSrcPos  = transform.position;
        m_vDstPos  = p.GetPosition();
        m_vDstPos.y += p.ApproxHeight * 0.5f;
        
        // Twice the arc's rate, so the fly-in takes half a second.
        m_fLerp = Mathf.Max(0f, m_fLerp - fTimeStep * 2f);
        Vector3 vNewPos = Vector3.Lerp( m_vDstPos, m_vSrcPos, PTMath.EaseIn( m_fLerp ));
        transform.localPosition = vNewPos;

        if( m_fLerp <= 0f)
        {
          LootCrateManager.Remove(this);
          PTPoolManager.ReturnToPool( gameObject ); // store in pool
        }
      }
      break;
    }
    
    m_fRotation += fTimeStep * k_fRotSpeed;
    if( m_CrateMesh != null)
    {
      m_CrateMesh.transform.localRotation = Quaternion.Euler( 0, m_fRotation, 0 );
    }
  }

  /// <summary>
  /// Crates that are already collecting no longer count as active, so taps ignore them.
  /// </summary>
  public bool IsActive()
  {
    return m_eState == EState.Spawning || m_eState == EState.Waiting;
  }

  public void Collect()
  {
    m_fLerp = 1.0f;
    m_eState = EState.Collecting;
    
    PTAudio.GetInstance().Play("Player_CollectLoot", Vector3.zero, 1.0f, false, transform);

    // The contents are cleared once added, so a repeated Collect does not add the item again.
    if (m_Contents != null)
    {
      ScoreData.GetInstance().AddLootItem(m_Contents);
      m_Contents = null;
    }
  }
  
  
  
  public override void OnAllocFromPool()
  {
  }
  public override void OnReturnToPool()
  {
  }

  /// <summary>
  /// Picks the sampled point on the player's spline that lies closest to the spawn position and
  /// moves it up to 3 units toward the spawn position. It then casts a ray down onto static
  /// geometry to find the landing spot.
  /// </summary>
  Vector3 FindLootCrateLandingPos( Vector3 vSpawnPos )
  {
    Player p        = Game.GetInstance().GetPlayer();
    float fPlayerD  = p.GetSplineTracker().GetDistance();
    GameSpline spline    = p.GetSpline();
    
    // search for the closest point to spawn 
    float fSampleD      = fPlayerD + 8f;
    float fMinSqrDist   = float.MaxValue;
    Vector3 vWorldSpace = Vector3.zero;
  
    // Ten samples from 8 to 35 units ahead of the player, spaced 3 units apart.
    for( int i = 0; i < 10; i++ )
    {
      GameSplineSample sample = spline.SampleAtDistance( fSampleD );
      
      Vector3 vDiff = sample.vPos - vSpawnPos;
      float fD = vDiff.sqrMagnitude;      
      if( fD < fMinSqrDist )
      {
        fMinSqrDist = fD;
        vWorldSpace = sample.vPos;
      }
      
      fSampleD += 3f;
    }
    
    // clamp distance to 3m ahead
    vSpawnPos.y = 0;
    vWorldSpace.y = 0.0f;
    Vector3 vToSpawn = vSpawnPos - vWorldSpace;
    float fMag = vToSpawn.magnitude;
    // Example: a spawn 5 units from the chosen sample gives a point 3 units from the sample toward
    // the spawn; a spawn 2 units away is used as it stands.
    if( fMag > 3f )
    {
      vWorldSpace += vToSpawn.normalized * 3f;
    }
    else
    {
      vWorldSpace = vSpawnPos;
    }
    
    // project onto floor plane
    vWorldSpace.y = p.GetPosition().y + 15f;
    RaycastHit hit;
    // The ray starts 15 units above the player's height and reaches 30 units down; on a miss the
    // landing position is the world origin.
    if( Physics.Raycast( vWorldSpace, -Vector3.up, out hit, 30.0f, LayerHelper.StaticEnvLayerMask() ) )
    {
      vWorldSpace = hit.point;
    }
    else
    {
      vWorldSpace = Vector3.zero;
    }
    return vWorldSpace;
  }
}
