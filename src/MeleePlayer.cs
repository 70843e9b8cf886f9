/*
 * Runs a timed melee exchange between the player and one enemy. BeginMelee takes the enemy's melee
 * definition and current sequence, sets timing windows from how the player's weapon stat compares
 * to the enemy's level, places both actors, loads each sequence track into the player, power fist,
 * enemy and camera Animation components, and then enables the component. Each Update advances one
 * shared timer, poses every track by hand with weights that blend from the default track to the
 * outcome track, checks the tap window and fires track events. A tap or a missed window calls
 * SetActionState, which works out damage and picks the outcome track. Damage lands once per
 * sequence at impact. When the outcome track ends, the next sequence starts or the melee ends and
 * the callbacks fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MeleePlayer : MeleeAnimator
{
  private static TalroLor s_Log = TalroLor.Create( "MeleePlayer" );

  /// <summary>
  /// Invoked at the end of every OnTap call, even when the tap is ignored.
  /// </summary>
  public MeleePlayer.OnMeleeFightTap OnTapDuringMelee;

  public Transform WeaponTransform;
  public Transform ChestTransform;
  public GameObject m_meleeInteractionTutorialPrefab;
  /// <summary>
  /// The live tutorial instance; it is destroyed and replaced if the tutorial has to be shown
  /// again.
  /// </summary>
  private GameObject m_meleeInteractionTutorial;
  private bool m_bMeleeTutorialIsPaused = false;
  /// <summary>
  /// While true, Update returns before doing anything, so the timer, time scale and animation poses
  /// stay frozen where they are.
  /// </summary>
  public bool MeleeTutorialPause
  {
    get { return m_bMeleeTutorialIsPaused; }
    set { m_bMeleeTutorialIsPaused = value; }
  }

  /// <summary>
  /// Reached by m_tapMissCount; the count is reset by a Hit_Continue, by BeginMelee and each time
  /// the tutorial is shown.
  /// </summary>
  private const int k_missCountBeforeShowingMeleeInteractionTutorial = 3;

  /// <summary>
  /// Supplies the player's base melee damage for a given level through GetPlayerAttackDamage.
  /// </summary>
  public AttackDef AttackDefiniton;
  private Player m_Player;
  private MeleeEnemy m_MeleeEnemy;
  /// <summary>
  /// The target whose HP is checked and reduced; set to null when the melee ends.
  /// </summary>
  private AttackableObject m_EnemyAttackable;

  private MeleeSequence m_CurrentSequence;
  /// <summary>
  /// Each of these four arrays is indexed by (int)EMeleeTrack. An entry stays null when the
  /// sequence has no clip for that actor on that track.
  /// </summary>
  private AnimationState[] m_PlayerAnims = new AnimationState[4];
  private AnimationState[] m_PowerFistAnims = new AnimationState[4];
  private AnimationState[] m_EnemyAnims = new AnimationState[4];
  private AnimationState[] m_CameraAnims = new AnimationState[4];
  private Animation m_PlayerAnimation;
  private Animation m_PowerFistAnimation;
  private Animation m_EnemyAnimation;
  private Animation m_CameraAnimation;
  /// <summary>
  /// Sequence time in seconds that drives every clip, the action window and event times; it grows
  /// by the scaled Time.deltaTime, so slow motion and freezing slow it too.
  /// </summary>
  private float m_fAnimTimer;
  /// <summary>
  /// Used once by InitAnims as the timer's starting point and then zeroed; set from the approach
  /// distance in CalculateOrigins or from a random skip between sequences.
  /// </summary>
  private float m_fAnimStartTime;
  /// <summary>
  /// The enemy's preferred camera, honoured only on the first selection and only if that camera is
  /// valid.
  /// </summary>
  private int m_iRequestedCameraIdx = -1;
  private int m_iActiveCameraIdx;
  private bool m_noValidCameras;
  private bool m_bConfinedSpace;
  private bool m_powerFistActive;
  /// <summary>
  /// The track that plays until an outcome is decided; the outcome track blends in over it.
  /// </summary>
  private EMeleeTrack m_eDefaultTrack;
  /// <summary>
  /// Reset to the default track by InitSequence and replaced by SetActionState once the tap is
  /// decided.
  /// </summary>
  private EMeleeTrack m_eOutcomeTrack = EMeleeTrack.Miss_Die;
  /// <summary>
  /// Weight of the outcome track, from 0 to 1. It rises by 8 per scaled second, so a full blend
  /// takes 0.125 s.
  /// </summary>
  private float m_fTrackLerp;
  /// <summary>
  /// Zero for the first exchange of a melee; the charge multiplier applies only then, and
  /// first-strike mode is cleared after it.
  /// </summary>
  private int m_iSequenceCount;

  private float m_fPlayerChargeDamageMultiplier = 2.0f;
  /// <summary>
  /// Damage is worked out when the outcome is decided and held here until ProcessImpact applies it
  /// and zeroes it.
  /// </summary>
  private float m_fPlayerDamageToApply;
  private float m_fEnemyDamageToApply;
  /// <summary>
  /// These counts index the damage multiplier arrays, clamped to the last entry, so later hits keep
  /// using the final multiplier.
  /// </summary>
  private int m_iSuccessfulPlayerAttacks;
  private int m_iSuccessfulEnemyAttacks;
  private float[] m_aPlayerDamageMultipliers;
  private float[] m_aEnemyDamageMultipliers;

  private bool m_bCriticalHit;

  public MeleePlayer.OnMelee OnMeleeEnded;

  public MeleePlayer.OnMelee OnMeleeHitMissed;
  public MeleePlayer.OnMelee OnMeleeHitSuccess;
  public MeleePlayer.OnMelee OnMeleeKill;
  public MeleePlayer.OnMelee OnStartShowingMeleeBar;

  private AttackInfo m_AttackInfo = new AttackInfo();

  /// <summary>
  /// Waiting comes before the marker shows and Active while it shows. Success and Failure are final
  /// for a sequence, and SetActionState ignores any change after them.
  /// </summary>
  public enum EMeleeActionState
  {
    Waiting,
    Active,
    Success,
    Failure
  }

  public delegate void OnMelee();
  public delegate void OnMeleeFightTap();

  private MeleePlayer.EMeleeActionState m_eActionState;
  /// <summary>
  /// Hit time minus the timer, taken on the last frame inside the window. Positive means early and
  /// zero means exactly on time.
  /// </summary>
  private float m_fActionTimeOffset;

  /// <summary>
  /// Tuning tables ordered from easiest (index 0) through normal (1) to hardest (2); SetDifficulty
  /// blends between two neighbouring entries.
  /// </summary>
  private float[] m_afDisplayTimeBefore = { 1.5f, 1.0f, 0.75f };
  private float[] m_afHitWindowDuration = { 0.3f, 0.125f, 0.015f };
  private float[] m_afCritWindowDuration = { 0.1f, 0.035f, 0.005f };
  private float[] m_afFistWindowDuration = { 0.2f, 0.075f, 0.01f };
  /// <summary>
  /// Fractions of a sequence's MaxAnimStartTime; later sequences start at a random point between
  /// them.
  /// </summary>
  private float[] m_afMinSkip = { 0.0f, 0.125f, 0.5f };
  private float[] m_afMaxSkip = { 0.0f, 0.65f, 1f };

  /// <summary>
  /// Starting values only; SetDifficulty overwrites both before any sequence runs.
  /// </summary>
  private float m_fActionWindowInputTime = 0.2f;
  private float m_fActionWindowInputCritTime = 0.1f;
  private float m_fActionWindowDisplayTimeBefore;

  private bool m_bMeleeOver;
  private bool m_bPlayerActionsOver;
  private bool m_bImpactProcessed;
  private float m_fMinAnimSkip;
  private float m_fMaxAnimSkip;
  /// <summary>
  /// Counts from 1 down to 0 after a critical impact and drives the time scale and zoom curve in
  /// Update.
  /// </summary>
  private float m_fSlowMotionTimer;
  private float m_fCurrentDifficulty = 1.0f;
  private bool m_bEnemyFirstStrike;
  private bool m_bFreezeInCritZone = true;
  private Vector3 m_vWorldCentrePoint = Vector3.zero;
  /// <summary>
  /// While true, time slows to a stop as the action time nears, until a tap that counts clears it.
  /// </summary>
  private bool m_bFreezeUntilAction;
  private MeleeDef m_MeleeDef;
  private AudioSource m_MeleeAudioSrc;

  private MeleeAnimTrack m_CurrentEventTrack;
  /// <summary>
  /// Runs parallel to the current event track's EventList and marks which events have already
  /// fired.
  /// </summary>
  private bool[] m_abEventFired;
  private int m_tapMissCount = 0;
  private bool m_isShowingMeleeBar = false;

  /// <summary>
  /// The component starts disabled so Update does nothing until BeginMelee turns it on.
  /// </summary>
  public override void Awake()
  {
    m_Player = GetComponent<Player>();
    base.Awake();
    enabled = false;
  }

  public override void Update()
  {
    // Returning here leaves Time.timeScale as it is while the game is paused.
    if( Game.GetInstance().IsPaused() )
    {
      return;
    }

    if (MeleeTutorialPause)
    {
      return;
    }

    base.Update();

    // Stays at 1 when there is no enemy or melee definition.
    float fWantedTimeScale = 1f;
    if (m_MeleeEnemy != null && m_MeleeDef != null)
    {
      fWantedTimeScale = m_MeleeDef.m_OverallTimeScale;
    }

    if( m_fSlowMotionTimer > 0f )
    {
      float fLerpInTime = 0.1f;
      float fLerpOutTime = 0.5f;
      float fTimeScale = 0f;

      // Counts in real time, so the reduced Time.timeScale does not stretch the effect; at a
      // wanted scale of 1 it lasts about 1/0.7 ≈ 1.43 real seconds.
      m_fSlowMotionTimer -= RealTime.deltaTime * 0.7f * fWantedTimeScale;
      // From 1 down to 0.9 the factor falls from 1 to 0; for example a timer of 0.95 gives (0.95 −
      // 0.9) / 0.1 = 0.5. Between 0.5 and 0.9 it stays 0, so time runs at the 0.05 floor.
      if( m_fSlowMotionTimer > (1f - fLerpInTime) )
      {
        fTimeScale = ( m_fSlowMotionTimer - ( 1f - fLerpInTime ) ) / fLerpInTime;
      }
      // Ease-out phase: a timer of 0.25 gives 1 − 0.25 / 0.5 = 0.5, halfway back to the wanted
      // scale.
      if( m_fSlowMotionTimer > 0f && m_fSlowMotionTimer < fLerpOutTime )
      {
        fTimeScale = 1f - ( m_fSlowMotionTimer / fLerpOutTime );
      }
      if( m_fSlowMotionTimer <= 0f )
      {
        fTimeScale = 1f;
        if( m_MeleeAudioSrc != null )
        {
          m_MeleeAudioSrc.Stop();
        }
        m_MeleeAudioSrc = PTAudio.GetInstance().Play( "Player_MeleeSlowEnd", Vector3.zero, 1f, false, transform );
      }

      // Zoom follows a sine over the timer and peaks at 1.7 when the timer is 0.5; it is 1 at both
      // ends.
      float fAdditionalZoom = Mathf.Sin( m_fSlowMotionTimer * Mathf.PI ) * 0.7f;
      Game.GetInstance().GetCameraManager().ZoomInOn( new Vector2( Screen.width / 2, Screen.height / 2 ), 1f + fAdditionalZoom, true );
      Time.timeScale = Mathf.SmoothStep( 0.05f, fWantedTimeScale, fTimeScale );
    }
    else
    {
      // Once the melee is over and any slow motion has finished, nothing below runs; the end path
      // has already set the time scale back to 1.
      if( m_bMeleeOver )
      {
        return;
      }
      Time.timeScale = fWantedTimeScale;
    }

    // m_eAnimMode belongs to the base animator; the melee timeline runs only in Legacy_Melee mode.
    if( m_eAnimMode == ECharacterAnimMode.Legacy_Melee )
    {
      m_fAnimTimer += Time.deltaTime;

      // Time scale eases to zero as the action time nears. In crit-zone mode, with ActionTime 2,
      // input 0.2 and crit 0.1, the slowdown runs from 1.7 to the hit time of 1.8; at 1.75 the
      // scale is 0.5² = 0.25 of the wanted value. Since a scale of 0 stops the timer, play halts
      // right at the hit time.
      if( m_bFreezeUntilAction )
      {
        float fSlowdownStart = 0f;
        if( !m_bFreezeInCritZone )
        {
          fSlowdownStart = ( m_CurrentSequence.ActionTime - ( m_fActionWindowInputTime + m_fActionWindowInputTime ) );
        }
        else
        {
          fSlowdownStart = ( m_CurrentSequence.ActionTime - ( m_fActionWindowInputTime + m_fActionWindowInputCritTime ) );
        }

        if( m_fAnimTimer >= fSlowdownStart )
        {
          float fSlowdownEnd = 0f;
          // Without the crit zone, the same numbers give a stop near 2 − 0.34 = 1.66. That leaves
          // an offset of about 0.14, which is inside the hit window but outside the crit window,
          // and OnTap's second hit branch handles that case.
          if( !m_bFreezeInCritZone )
          {
            fSlowdownEnd = ( m_CurrentSequence.ActionTime - ( m_fActionWindowInputTime + m_fActionWindowInputTime * 0.7f ) );
          }
          else
          {
            fSlowdownEnd = ( m_CurrentSequence.ActionTime - m_fActionWindowInputTime );
          }

          float fFreezeLerp = PTMath.UnLerp( fSlowdownStart, fSlowdownEnd, m_fAnimTimer );
          float fSlower = Mathf.Lerp( 1f, 0f, fFreezeLerp );
          Time.timeScale = ( fSlower * fSlower ) * fWantedTimeScale;
        }
      }

      // Taps are checked before events so that an Impact event on this frame sees the newly
      // decided state.
      ProcessPlayerActions();

      UpdateEventTracking( m_fAnimTimer );

      // The outcome track blends in only after the input window has closed, even if the tap was
      // decided earlier.
      if( m_bPlayerActionsOver )
      {
        if( m_eActionState == EMeleeActionState.Failure || m_eActionState == EMeleeActionState.Success )
        {
          m_fTrackLerp = Mathf.Clamp( m_fTrackLerp + Time.deltaTime * 8f, 0f, 1f );
        }
      }

      bool bTrackEnded = false;
      // Weights for each track index. For example, with default track 0, outcome track 2 and
      // m_fTrackLerp 0.25, track 0 gets 0.75, track 2 gets 0.25 and the rest get 0.
      for( int i = 0; i < 4; i++ )
      {
        //Set correct weighting on all animations
        float fWeight = 0f;
        if( m_eOutcomeTrack == m_eDefaultTrack )
        {
          if( (int)m_eDefaultTrack == i )
          {
            fWeight = 1f;
          }
        }
        else
        {
          if( (int)m_eDefaultTrack == i )
          {
            fWeight = 1f - m_fTrackLerp;
          }
          if( (int)m_eOutcomeTrack == i )
          {
            fWeight = m_fTrackLerp;
          }
        }

        if( m_PlayerAnims[i] != null )
        {
          m_PlayerAnims[i].weight = fWeight;
          m_PlayerAnims[i].enabled = fWeight > 0f;
          // Speed 0 plus a manually set time means the Animation components never advance on their
          // own; m_fAnimTimer alone sets the pose.
          m_PlayerAnims[i].time = m_fAnimTimer;
          m_PlayerAnims[i].speed = 0f;
          m_PlayerAnims[i].blendMode = AnimationBlendMode.Blend;
          if( (int)m_eOutcomeTrack == i )
          {
            // The end of a sequence is judged only by the player's clip on the outcome track; with
            // no such clip, bTrackEnded stays false.
            bTrackEnded = m_fAnimTimer >= m_PlayerAnims[i].clip.length;
          }
        }

        if( m_PowerFistAnims[i] != null )
        {
          m_PowerFistAnims[i].weight = fWeight;
          m_PowerFistAnims[i].enabled = fWeight > 0f;
          m_PowerFistAnims[i].time = m_fAnimTimer;
          m_PowerFistAnims[i].speed = 0f;
          m_PowerFistAnims[i].blendMode = AnimationBlendMode.Blend;
        }

        if( m_EnemyAnims[i] != null )
        {
          m_EnemyAnims[i].weight = fWeight;
          m_EnemyAnims[i].enabled = fWeight > 0f;
          m_EnemyAnims[i].time = m_fAnimTimer;
          m_EnemyAnims[i].speed = 0f;
          m_EnemyAnims[i].blendMode = AnimationBlendMode.Blend;
        }

        if( m_CameraAnims[i] != null )
        {
          m_CameraAnims[i].weight = fWeight;
          m_CameraAnims[i].enabled = fWeight > 0f;
          m_CameraAnims[i].time = m_fAnimTimer;
          m_CameraAnims[i].speed = 0f;
          m_CameraAnims[i].blendMode = AnimationBlendMode.Blend;
        }

        //Manually sample the newly averaged result depending on the timer
        m_PlayerAnimation.Sample();
        // Sampling sits inside the per-track loop, so each Animation is sampled four times a
        // frame, and the last pass reflects every weight.
        m_EnemyAnimation.Sample();
        m_CameraAnimation.Sample();
        if( m_PowerFistAnimation != null )
        {
          m_PowerFistAnimation.Sample();
        }
      }

      if( bTrackEnded )
      {
        //Process result here so we have one frame in between, avoiding next track start pop in flurry of MeleeAnimator.Update()
        if( m_bImpactProcessed == false )
        {
          // Covers tracks whose Impact event never fired, so damage still lands once before moving
          // on.
          ProcessImpact();
        }

        // A Continue outcome chains into the next sequence of the same melee.
        if( m_eOutcomeTrack == EMeleeTrack.Miss_Continue || m_eOutcomeTrack == EMeleeTrack.Hit_Continue )
        {
          m_iSequenceCount++;
          MeleeSequence previousSequence = m_CurrentSequence;
          m_CurrentSequence = m_MeleeEnemy.SelectNextSequence();
          // When a different sequence follows and more than one camera is valid, SelectCameraIndex
          // keeps the current camera; a repeated sequence forces a different one.
          SelectCameraIndex( false, ( previousSequence == m_CurrentSequence ) );
          m_eActionState = MeleePlayer.EMeleeActionState.Waiting;
          m_bCriticalHit = false;
          m_Player.GetCameraAnimator().ResetAnimations();
          FlushAnimations();
          m_MeleeEnemy.FlushAnimations();
          // For example, a skip range of 0.125 to 0.65 with MaxAnimStartTime 1.0 starts the next
          // sequence between 0.125 s and 0.65 s in.
          m_fAnimStartTime = UnityEngine.Random.Range( m_fMinAnimSkip, m_fMaxAnimSkip ) * m_CurrentSequence.MaxAnimStartTime;
          InitSequence();
        }
        else
        {
          // Hit_Kill or Miss_Die ends the melee.
          m_bMeleeOver = true;
          Time.timeScale = 1f;
          // Success here means the player landed the killing blow; otherwise the player was
          // defeated.
          if( m_eActionState == EMeleeActionState.Success )
          {
            SwitchFromMelee( false );
            m_Player.EndMelee();
            ( m_EnemyAttackable as AttackableLargeEnemy ).EndMelee();

            // restore player music volume
            float fStoredVolume = PTMusic.GetInstance().GetStoredVolume();
            PTMusic.GetInstance().IncreaseVolume( fStoredVolume, 1f );

            GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Kill, QuestTypeKill.EType.Melee );
          }
          else
          {
            m_Player.EndMelee();
            m_MeleeEnemy.SwitchFromMelee( true );
            ( m_EnemyAttackable as AttackableLargeEnemy ).EndMelee();
          }
          // Cleared before OnMeleeEnded, so listeners get null from GetOpponent.
          m_EnemyAttackable = null;
          if( OnMeleeEnded != null )
          {
            OnMeleeEnded();
          }
        }
      }
    }
  }

  /// <summary>
  /// Maps difficulty from 0 to 2 onto the tuning tables. For example, 1.5 uses entries 1 and 2 at
  /// 0.5, which gives a display time of 0.875, a hit window of 0.07, a crit window of 0.02 and a
  /// skip range of 0.3125 to 0.825.
  /// </summary>
  private void SetDifficulty( float fDifficulty )
  {
    fDifficulty = Mathf.Clamp( fDifficulty, 0f, 2f );
    int iArrayIdx0 = 0;
    int iArrayIdx1 = 1;
    float fAdditionalLerp = fDifficulty;
    if( fDifficulty > 1 )
    {
      iArrayIdx0 = 1;
      iArrayIdx1 = 2;
      fAdditionalLerp = fDifficulty - 1f;
    }
    m_fActionWindowDisplayTimeBefore = Mathf.Lerp( m_afDisplayTimeBefore[iArrayIdx0], m_afDisplayTimeBefore[iArrayIdx1], fAdditionalLerp );
    // With the power fist, both windows come from the fist table, so the crit window is as wide as
    // the hit window.
    if( m_powerFistActive )
    {
      m_fActionWindowInputTime = Mathf.Lerp( m_afFistWindowDuration[iArrayIdx0], m_afFistWindowDuration[iArrayIdx1], fAdditionalLerp );
      m_fActionWindowInputCritTime = Mathf.Lerp( m_afFistWindowDuration[iArrayIdx0], m_afFistWindowDuration[iArrayIdx1], fAdditionalLerp );
    }
    else
    {
      m_fActionWindowInputTime = Mathf.Lerp( m_afHitWindowDuration[iArrayIdx0], m_afHitWindowDuration[iArrayIdx1], fAdditionalLerp );
      m_fActionWindowInputCritTime = Mathf.Lerp( m_afCritWindowDuration[iArrayIdx0], m_afCritWindowDuration[iArrayIdx1], fAdditionalLerp );
    }
    m_fMinAnimSkip = Mathf.Lerp( m_afMinSkip[iArrayIdx0], m_afMinSkip[iArrayIdx1], fAdditionalLerp );
    m_fMaxAnimSkip = Mathf.Lerp( m_afMaxSkip[iArrayIdx0], m_afMaxSkip[iArrayIdx1], fAdditionalLerp );
    // Keeps the range valid for Random.Range if the tables ever cross.
    m_fMaxAnimSkip = Mathf.Max( m_fMinAnimSkip, m_fMaxAnimSkip );
    m_fPlayerChargeDamageMultiplier = m_MeleeDef.m_ChargeDamageMultiplier;
    // These hold the definition's arrays themselves, indexed later by the count of successful
    // attacks.
    m_aPlayerDamageMultipliers = m_MeleeDef.m_PlayerDamageMultipliers;
    m_aEnemyDamageMultipliers = m_MeleeDef.m_EnemyDamageMultipliers;
    m_bFreezeUntilAction = m_MeleeDef.m_PauseForFirstAction;
    m_bFreezeInCritZone = m_MeleeDef.m_PauseInCritZone;
  }

  /// <summary>
  /// The hit time sits one input window before ActionTime; taps count within one input window on
  /// either side of it, and the marker appears m_fActionWindowDisplayTimeBefore ahead of it.
  /// </summary>
  public void ProcessPlayerActions()
  {
    float fHitTime = m_CurrentSequence.ActionTime - m_fActionWindowInputTime;
    if( m_eActionState != EMeleeActionState.Failure && m_eActionState != EMeleeActionState.Success )
    {
      // After enough recorded misses, any existing tutorial is aborted and replaced by a fresh one
      // aimed at the current enemy.
      if( m_tapMissCount >= k_missCountBeforeShowingMeleeInteractionTutorial )
      {
        if( null != m_meleeInteractionTutorial )
        {
          m_meleeInteractionTutorial.GetComponent<PTTutorial>().OnAbort();
          UnityEngine.Object.DestroyImmediate( m_meleeInteractionTutorial );
        }
        m_meleeInteractionTutorial = Instantiate( m_meleeInteractionTutorialPrefab ) as GameObject;
        AssignMeleeUnitIDToMeleeTutorial( m_meleeInteractionTutorial, m_EnemyAttackable );
        m_meleeInteractionTutorial.GetComponent<PTTutorial>().Show();
        m_tapMissCount = 0;
      }

      // The marker position runs from 1 when it first appears, through 0 at the hit time, to
      // negative values after it. For example, 0.5 s before the hit time with a display time of
      // 1.0 gives 0.5.
      if( m_fAnimTimer > ( fHitTime - m_fActionWindowDisplayTimeBefore ) && m_fAnimTimer <= ( fHitTime + m_fActionWindowInputTime ) )
      {
        m_eActionState = EMeleeActionState.Active;
        m_fActionTimeOffset = fHitTime - m_fAnimTimer;
        float fTempMarkerPos = fHitTime - m_fAnimTimer;
        fTempMarkerPos /= m_fActionWindowDisplayTimeBefore;
        float fMarkerPos = fTempMarkerPos;
        Game.GetInstance().GetHUD().UpdateMeleeTimingIndicator( fMarkerPos );
      }

      // Once past the late edge, the marker is pinned at −input / display, the result is shown as
      // Late and the sequence fails.
      if( m_fAnimTimer > fHitTime + m_fActionWindowInputTime )
      {
        float fTempMarkerPos = ( -m_fActionWindowInputTime ) / m_fActionWindowDisplayTimeBefore;
        Game.GetInstance().GetHUD().UpdateMeleeTimingIndicator( fTempMarkerPos );
        Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult( EMeleeOutcomeType.Late );
        SetActionState( EMeleeActionState.Failure );
      }

      // Fires on the first undecided frame after a decided one (or after creation), even before
      // the marker is visible.
      if( !m_isShowingMeleeBar && OnStartShowingMeleeBar != null )
      {
        OnStartShowingMeleeBar();
      }
      m_isShowingMeleeBar = true;
    }
    else
    {
      m_isShowingMeleeBar = false;
    }

    // Update waits for this before blending in the outcome track.
    m_bPlayerActionsOver = m_fAnimTimer > ( fHitTime + m_fActionWindowInputTime );
  }

  /// <summary>
  /// Only Active taps count. In enemy-first-strike sequences every tap is ignored, so they end in a
  /// Late failure.
  /// </summary>
  public void OnTap()
  {
    if( m_eActionState == EMeleeActionState.Active )
    {
      if( !m_bEnemyFirstStrike )
      {
        // The narrow crit band is tested first. With input 0.2 and crit 0.1, an offset of 0.05 is
        // critical, 0.15 is a normal hit and 0.3 falls to the early branch.
        if( m_fActionTimeOffset >= ( -m_fActionWindowInputCritTime ) && m_fActionTimeOffset <= m_fActionWindowInputCritTime )
        {
          Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult( EMeleeOutcomeType.Critical );
          m_bCriticalHit = true;
          m_bFreezeUntilAction = false;
          SetActionState( EMeleeActionState.Success );
        }
        else if( m_fActionTimeOffset >= ( -m_fActionWindowInputTime ) && m_fActionTimeOffset <= m_fActionWindowInputTime )
        {
          // When freezing in the crit zone, a tap in the hit-but-not-crit band does nothing, and
          // play stops at the hit time, where any tap lands critical.
          if( m_bFreezeUntilAction == false )
          {
            Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult( EMeleeOutcomeType.Hit );
            m_bCriticalHit = false;
            SetActionState( EMeleeActionState.Success );
          }
          else if( ( m_bFreezeUntilAction == true ) && ( m_bFreezeInCritZone == false ) )
          {
            Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult( EMeleeOutcomeType.Hit );
            m_bCriticalHit = false;
            m_bFreezeUntilAction = false;
            SetActionState( EMeleeActionState.Success );
          }
        }
        else
        {
          // While freezing, early taps are ignored rather than failed.
          if( m_bFreezeUntilAction == false )
          {
            // The offset is scaled against ActionTime minus two input windows. For example,
            // ActionTime 2 and input 0.2 give 1.6, so an offset of 0.8 gives 0.5.
            float fPercentageOffBeat = m_CurrentSequence.ActionTime - ( m_fActionWindowInputTime * 2f );
            float fLerp = m_fActionTimeOffset / fPercentageOffBeat;
            // Capped at the first threshold so the bands below, tested from index 0 downward,
            // always cover it.
            fLerp = Mathf.Min( fLerp, CoreValues.Get().MeleeSequenceFailVals[ 0 ] );

            EMeleeOutcomeType eOutcomeType = EMeleeOutcomeType.ExtremelyEarly;

            if( fLerp <= CoreValues.Get().MeleeSequenceFailVals[ 0 ] && fLerp > CoreValues.Get().MeleeSequenceFailVals[ 1 ] )
            {
              // A tap in the earliest band is forgiven: no failure, and the window stays open.
              return;
            }
            else if( fLerp <= CoreValues.Get().MeleeSequenceFailVals[ 1 ] && fLerp > CoreValues.Get().MeleeSequenceFailVals[ 2 ] )
            {
              eOutcomeType = EMeleeOutcomeType.ExtremelyEarly;
            }
            else if( fLerp <= CoreValues.Get().MeleeSequenceFailVals[ 2 ] && fLerp > CoreValues.Get().MeleeSequenceFailVals[ 3 ] )
            {
              eOutcomeType = EMeleeOutcomeType.Early;
            }
            else
            {
              eOutcomeType = EMeleeOutcomeType.SlightlyEarly;
            }

            Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult( eOutcomeType );

            SetActionState( EMeleeActionState.Failure );
          }
        }
      }
    }

    // Fires for every tap, whatever the action state.
    if( OnTapDuringMelee != null )
    {
      OnTapDuringMelee();
    }
  }

  /// <summary>
  /// Only the first move to Success or Failure in a sequence takes effect. Damage is worked out now
  /// but applied later by ProcessImpact.
  /// </summary>
  public void SetActionState( MeleePlayer.EMeleeActionState eState )
  {
    if( m_eActionState != EMeleeActionState.Success && m_eActionState != EMeleeActionState.Failure )
    {
      m_eActionState = eState;

      bool bActorDefeated = CalculateDamageAndCheckForKill( eState );

      if( eState == EMeleeActionState.Success )
      {
        if( bActorDefeated )
        {
          m_eOutcomeTrack = EMeleeTrack.Hit_Kill;
        }
        else
        {
          m_eOutcomeTrack = EMeleeTrack.Hit_Continue;
        }
        // Event tracking switches to the outcome track from ActionTime, so its events at or before
        // that time count as already fired.
        StartEventTracking( m_eOutcomeTrack, m_CurrentSequence.ActionTime );

        if( m_eOutcomeTrack == EMeleeTrack.Hit_Continue )
        {
          m_tapMissCount = 0;
          if( OnMeleeHitSuccess != null )
          {
            OnMeleeHitSuccess();
          }
        }

        if( m_eOutcomeTrack == EMeleeTrack.Hit_Kill && OnMeleeKill != null )
        {
          OnMeleeKill();
        }
      }

      if( eState == EMeleeActionState.Failure )
      {
        if( bActorDefeated )
        {
          m_eOutcomeTrack = EMeleeTrack.Miss_Die;
        }
        else
        {
          m_eOutcomeTrack = EMeleeTrack.Miss_Continue;
        }
        StartEventTracking( m_eOutcomeTrack, m_CurrentSequence.ActionTime );

        if( m_eOutcomeTrack == EMeleeTrack.Miss_Continue )
        {
          // Only a survivable miss calls OnHitMissed; Miss_Die does not add to the tutorial miss
          // count.
          OnHitMissed();
        }
      }
    }
  }

  private void OnHitMissed()
  {
		if (OnMeleeHitMissed != null)
		{
			OnMeleeHitMissed();
		}

    bool bNotUsed = false;
    // The ref result is not used; misses count only while GameDataUnlocking reports that
    // configured level as not unlocked.
    if( GameDataUnlocking.GetLevelUnlocked( CoreValues.Get().Tutorials.DynamicMeleeSpawnLevelCap, ref bNotUsed ) == false )
    {
      m_tapMissCount++;
    }
  }

  private void AssignMeleeUnitIDToMeleeTutorial(GameObject m_meleeInteractionTutorial, AttackableObject ao)
  {
    // Expects a BaseTutorial_FindAttackableObject somewhere under the tutorial object.
    BaseTutorial_FindAttackableObject meleeTutorialTouchCharacterHotspot = m_meleeInteractionTutorial.transform.GetComponentInChildren<BaseTutorial_FindAttackableObject>();
	meleeTutorialTouchCharacterHotspot.SetAttackableObject(ao);
  }

  private void BeginSlowMotion()
  {
    m_MeleeAudioSrc = PTAudio.GetInstance().Play( "Player_MeleeSlowStart", Vector3.zero, 1f, false, transform );
    // Starting at 1 begins the curve in Update; the slow-motion end sound plays when it reaches 0.
    m_fSlowMotionTimer = 1f;
  }

  /// <summary>
  /// Returns whether the side that takes the damage would drop to 0 HP or below: the enemy on
  /// Success, the player on Failure. No HP changes here. Each counter is read before it is
  /// incremented, so the first attack uses multiplier [0].
  /// </summary>
  public bool CalculateDamageAndCheckForKill( MeleePlayer.EMeleeActionState eState )
  {
    bool enemyDefeated = false;
    if( eState == EMeleeActionState.Success )
    {
      m_fEnemyDamageToApply = GetPlayerAttackDamage( m_Player.GetLevel() );
      float fDamageMultiplier = m_aPlayerDamageMultipliers[ Mathf.Clamp( m_iSuccessfulPlayerAttacks, 0, m_aPlayerDamageMultipliers.Length - 1 ) ];
      m_fEnemyDamageToApply *= fDamageMultiplier;

      // Example: base 100, multiplier 1, charge 2 and crit damage 0.5 give 100 × 1 × 2 × 1.5 = 300
      // on a critical first strike.
      if( m_iSequenceCount == 0 )
      {
        m_fEnemyDamageToApply *= m_fPlayerChargeDamageMultiplier;
      }

      if( m_bCriticalHit )
      {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        PlayerStats playerStats = playerData.GetStats();
        float fCritMultiplier = 1 + playerStats.m_fCritDamage;
        m_fEnemyDamageToApply *= fCritMultiplier;
      }
      enemyDefeated = ( m_EnemyAttackable.GetHP() - m_fEnemyDamageToApply ) <= 0f;
      m_iSuccessfulPlayerAttacks++;
    }
    else
    {
      m_fPlayerDamageToApply = m_MeleeEnemy.GetAttackDamage( m_EnemyAttackable.GetLevel() );
      float fDamageMultiplier = m_aEnemyDamageMultipliers[ Mathf.Clamp( m_iSuccessfulEnemyAttacks, 0, m_aEnemyDamageMultipliers.Length - 1 ) ];
      m_fPlayerDamageToApply *= fDamageMultiplier;
      enemyDefeated = ( m_Player.GetHP() - m_fPlayerDamageToApply ) <= 0f;
      m_iSuccessfulEnemyAttacks++;
    }
    return enemyDefeated;
  }

  /// <summary>
  /// Runs at most once per sequence and never before the outcome is decided. On a success the
  /// player's pending damage is 0, so the player call below changes nothing.
  /// </summary>
  public void ProcessImpact()
  {
    if( m_bImpactProcessed == false && m_eActionState != EMeleeActionState.Waiting )
    {
      m_bImpactProcessed = true;
      if( m_fPlayerDamageToApply > 0f )
      {
        Game.GetInstance().GetHUD().TriggerHitFlash( null );
      }
      m_Player.DecrementHPForMelee( m_fPlayerDamageToApply, 0f );
      m_fPlayerDamageToApply = 0f;
      bool bCrit = m_bCriticalHit;
      if( m_fEnemyDamageToApply > 0f )
      {
        if ( GameFeatures.GetInstance().IsDamageTextEnabled() ) {
          Vector3 vCombatTextLocation = m_EnemyAttackable.GetPosition() + new Vector3(0, m_EnemyAttackable.ApproxHeight * 0.7f, 0 );
          HUDCombatText.Style eDamageStyle = HUDCombatText.Style.Melee;
          Game.GetInstance().GetHUD().SpawnCombatText( vCombatTextLocation, Mathf.Round( m_fEnemyDamageToApply ).ToString(), eDamageStyle, bCrit );
        }

        m_EnemyAttackable.DecrementHPForMelee( m_fEnemyDamageToApply, 0f );
        m_fEnemyDamageToApply = 0f;
        // A surviving enemy scores a melee hit and a critical kill scores an execution; a
        // non-critical kill scores neither here.
        if( m_EnemyAttackable.GetHP() > 0f )
        {
          ScoreData.GetInstance().ScoreEvent( EScoreEvent.Melee, "MeleeHit" );
        }
        else
        {
          if( bCrit )
          {
            ScoreData.GetInstance().ScoreEvent( EScoreEvent.Execution, m_EnemyAttackable.ScoreDefID );
          }
        }
      }
      else
      {
        ScoreData.GetInstance().ScoreEvent( EScoreEvent.DropCombo, "MeleeMiss" );
      }

      // Only critical hits trigger slow motion.
      if( m_bCriticalHit )
      {
        BeginSlowMotion();
      }
    }
  }

  private float GetPlayerAttackDamage( int iLevel )
  {
    // Fills the shared m_AttackInfo instance and reads its damage straight back.
    AttackDefiniton.GetAttackInfo( m_AttackInfo, iLevel );
    return m_AttackInfo.Damage;
  }

  public override void LateUpdate()
  {
    base.LateUpdate();
  }

  /// <summary>
  /// Tests camera indices 0 to 2. With none valid it falls back to 0, and with one valid it takes
  /// that one. On the first call it prefers the requested index, otherwise it picks at random. For
  /// a repeated sequence it picks another valid camera, and otherwise it keeps the current one.
  /// </summary>
  private void SelectCameraIndex( bool firstTime, bool sequenceIsRepeating )
  {
    List<int> validCameraIndices = new List<int>();

    for( int i = 0; i < 3; i++ )
    {
      if( m_CurrentSequence.IsCameraValid( i, m_bConfinedSpace ) )
      {
        validCameraIndices.Add( i );
      }
    }

    m_noValidCameras = false;
    if( validCameraIndices.Count == 0 )
    {
      m_iActiveCameraIdx = 0;
      m_noValidCameras = true;
    }
    else if( validCameraIndices.Count == 1 )
    {
      m_iActiveCameraIdx = validCameraIndices[ 0 ];
    }
    else if( firstTime )
    {
      if( validCameraIndices.Contains( m_iRequestedCameraIdx ) )
      {
        m_iActiveCameraIdx = m_iRequestedCameraIdx;
      }
      else
      {
        int iIndex = UnityEngine.Random.Range( 0, validCameraIndices.Count );
        m_iActiveCameraIdx = validCameraIndices[ iIndex ];
      }
    }
    else if( sequenceIsRepeating )
    {
      if( validCameraIndices.Contains( m_iActiveCameraIdx ) )
      {
        // At least two cameras are valid by this point, so one always remains to pick from.
        validCameraIndices.Remove( m_iActiveCameraIdx );
      }
      int iIndex = UnityEngine.Random.Range( 0, validCameraIndices.Count );
      m_iActiveCameraIdx = validCameraIndices[ iIndex ];
    }
  }

  public void BeginMelee(AttackableObject meleeAttackable, MeleeEnemy meleeEnemy, bool bEnemyForcesMelee = false)
  {
    m_MeleeEnemy = meleeEnemy;
    m_MeleeDef = meleeEnemy.GetMeleeDef();
    m_EnemyAttackable = meleeAttackable;
    m_CurrentSequence = meleeEnemy.CurrentSequence;
    m_iRequestedCameraIdx = meleeEnemy.GetRequestedCameraIdx();
    m_bConfinedSpace = meleeEnemy.GetConfinedSpace();
    SelectCameraIndex( true, false );
    m_bMeleeOver = false;
    m_iSequenceCount = 0;
    m_tapMissCount = 0;
    m_iSuccessfulPlayerAttacks = 0;
    m_iSuccessfulEnemyAttacks = 0;
    m_fEnemyDamageToApply = 0f;
    m_fPlayerDamageToApply = 0f;
    m_bCriticalHit = false;
    m_bEnemyFirstStrike = bEnemyForcesMelee;

    // Difficulty comes from the player's melee stat against a level-scaled threshold. With a ratio
    // below 1 it spans 1 to 2: for example, hardest 0.5 and ratio 0.75 give 1.5. With a ratio of 1
    // or more it spans 1 to 0: for example, easiest 2 and ratio 1.5 give 0.5.
    PlayerStats playerStats = GameData.GetInstance().GetPlayerData().GetStats();
    float fPlayerWeaponStat = playerStats.m_fMeleeDamage;
    GameDataLevelling levelling = GameData.GetInstance().GetLevellingData();
    float fPlayerBaseDamageStat = levelling.GetPlayerScalingData(m_EnemyAttackable.GetLevel()).fBaseDamageScale * m_MeleeDef.m_WeaponDamageThreshold;
    float fRatio = fPlayerWeaponStat / fPlayerBaseDamageStat;
    if (fRatio < 1f)
    {
      float fScaleHardest = m_MeleeDef.m_WeaponDamageScaleHardest;
      float fScaleEasiest = 1f;
      m_fCurrentDifficulty = 1f + Mathf.InverseLerp(fScaleEasiest, fScaleHardest, fRatio);
    }
    else
    {
      float fScaleHardest = 1f;
      float fScaleEasiest = m_MeleeDef.m_WeaponDamageScaleEasiest;
      m_fCurrentDifficulty = 1f - Mathf.InverseLerp(fScaleHardest, fScaleEasiest, fRatio);
    }

    // Must be read before SetDifficulty, which picks the fist window table from it.
    m_powerFistActive = m_Player.HasPowerFist();

    SetDifficulty( m_fCurrentDifficulty );
    // Order matters: CalculateOrigins sets the start time that InitSequence consumes, and the
    // explicit Update call poses everything at once, even though the component is still disabled.
    CalculateOrigins();
    InitMelee();
    InitSequence();
    Update();
    // Set after the priming Update so the first sequence starts undecided, whatever state the
    // previous melee left.
    m_eActionState = EMeleeActionState.Waiting;
    enabled = true;

    ScoreData.GetInstance().ScoreEvent( EScoreEvent.Melee, "MeleeInit" );

    // duck the player music
    float fStoredVolume = PTMusic.GetInstance().GetStoredVolume();
    // Music is halved here and restored in Update only when the player wins.
    PTMusic.GetInstance().DecreaseVolume(fStoredVolume * 0.5f, 1f);

    PTAudio.GetInstance().Play( "Player_MeleeInit", transform.position );

    Game.GetInstance().GetHUD().TriggerMeleeWeaponsDisabledText();
  }

  /// <summary>
  /// Places a centre point along the player–enemy line in proportion to the sequence's charge and
  /// idle distances. For example, charges of 2 and 3 with separation 1 give (2 + 0.5) / 6 ≈ 0.417
  /// of the way from the player. Each actor's origin sits half the separation from that point,
  /// facing the other.
  /// </summary>
  private void CalculateOrigins()
  {
    //Calculate world position from distances
    Vector3 playerPos = m_Player.transform.position;
    Vector3 enemyPos = m_MeleeEnemy.transform.position;
    // Flattening keeps both origins and facings on the player's height plane.
    enemyPos.y = playerPos.y;
    float fSeparation = m_CurrentSequence.IdleSeparation;
    float fCentrePoint = ( m_CurrentSequence.PlayerChargeDistance + ( fSeparation * 0.5f ) ) / ( m_CurrentSequence.PlayerChargeDistance + fSeparation + m_CurrentSequence.EnemyChargeDistance );

    Vector3 playerToCharacter = enemyPos - playerPos;
    float fToCharacterLength = playerToCharacter.magnitude;

    m_vWorldCentrePoint = playerPos + ( fCentrePoint * playerToCharacter );

    Vector3 vPlayerToEnemy = playerToCharacter.normalized;
    Quaternion rPlayerRot = Quaternion.LookRotation( vPlayerToEnemy );
    Quaternion rEnemyRot = Quaternion.LookRotation( vPlayerToEnemy * -1f );

    SetMeleeOrigin( m_vWorldCentrePoint - ( vPlayerToEnemy * ( fSeparation * 0.5f ) ), rPlayerRot );
    m_MeleeEnemy.SetMeleeOrigin( m_vWorldCentrePoint + ( vPlayerToEnemy * ( fSeparation * 0.5f ) ), rEnemyRot );

    // A longer real approach distance maps, through the sequence's curve, to a different starting
    // point in the clips.
    m_fAnimStartTime = m_CurrentSequence.SeparationDistanceToStartTime.Evaluate( fToCharacterLength );
  }

  private void InitMelee()
  {
    SwitchToMelee();
    m_MeleeEnemy.SwitchToMelee();
    m_Player.GetCameraAnimator().ResetAnimations();
  }

  private void InitAnims()
  {
    // Uses the pending start offset once and clears it, so a later call starts at 0 unless a new
    // offset is set.
    m_fAnimTimer = m_fAnimStartTime;
    m_fAnimStartTime = 0f;
    m_fTrackLerp = 0f;

    m_PlayerAnimation = GetAnimation();
    m_EnemyAnimation = m_MeleeEnemy.GetAnimation();
    m_CameraAnimation = m_Player.GetCameraAnimator().animation;
    m_PowerFistAnimation = m_Player.m_MeleeWeapon.GetPowerFistAnimationComponent();

    for( int i = 0; i < 4; i++ )
    {
      m_PlayerAnims[ i ] = null;
      m_PowerFistAnims[ i ] = null;
      m_EnemyAnims[ i ] = null;
      m_CameraAnims[ i ] = null;
    }

    // Slots are filled by each track's TrackType, not by loop position. Clip names come from the
    // enum, so clips added for earlier sequences are replaced under the same name.
    for( int i = 0; i < 4; i++ )
    {
      MeleeAnimTrack track = m_CurrentSequence.Tracks[ i ];
      string sClipName = track.TrackType.ToString();

      if( track.PlayerAnim != null )
      {
        m_PlayerAnimation.AddClip( track.PlayerAnim, sClipName );
        m_PlayerAnims[ (int)track.TrackType ] = m_PlayerAnimation[ sClipName ];
      }

      if( m_PowerFistAnimation != null && track.PowerFistAnim != null )
      {
        m_PowerFistAnimation.AddClip( track.PowerFistAnim, sClipName );
        m_PowerFistAnims[ (int)track.TrackType ] = m_PowerFistAnimation[ sClipName ];
      }

      if( track.EnemyAnim != null )
      {
        m_EnemyAnimation.AddClip( track.EnemyAnim, sClipName );
        m_EnemyAnims[ (int)track.TrackType ] = m_EnemyAnimation[ sClipName ];
      }

      AnimationClip cameraAnim = track.GetCameraAnimByIndex( m_iActiveCameraIdx );
      // Falls back to camera 0's clip when the chosen camera has no animation for this track.
      if( cameraAnim == null )
      {
        cameraAnim = track.GetCameraAnimByIndex( 0 );
      }

      m_CameraAnimation.AddClip( cameraAnim, sClipName );
      m_CameraAnims[ (int)track.TrackType ] = m_CameraAnimation[ sClipName ];
      m_Player.GetCameraAnimator().SetFoV( m_CurrentSequence.GetFoV( m_iActiveCameraIdx ) );
      m_Player.GetCameraAnimator().ResetNodeThatShouldntReallyHaveBeenAnimated();
    }
  }

  private void InitSequence()
  {
    m_bImpactProcessed = false;
    m_bPlayerActionsOver = false;
    // The outcome starts equal to the default track, so the weight loop plays the default track
    // alone at full weight.
    m_eOutcomeTrack = m_eDefaultTrack;

    if( m_iSequenceCount > 0 )
    {
      m_bEnemyFirstStrike = false;
    }

    InitAnims();

    StartEventTracking( m_eDefaultTrack, m_fAnimTimer );

    // The HUD gets both window widths as fractions of the display time; for example, 0.2 / 1.0
    // gives 0.2.
    Game.GetInstance().GetHUD().InitMeleeTimingIndicator( m_bEnemyFirstStrike, m_fActionWindowInputTime / m_fActionWindowDisplayTimeBefore, m_fActionWindowInputCritTime / m_fActionWindowDisplayTimeBefore );

    // Each sequence can start with a new camera, so the enemy's particles are reset for the cut.
    m_MeleeEnemy.ResetParticlesOnCameraCut();
  }

  public AttackableObject GetOpponent()
  {
    return m_EnemyAttackable;
  }

  /// <summary>
  /// Events at or before the start time are pre-marked as fired, so skipping into a track does not
  /// replay them. If the sequence has no such track, the previous track and flags remain.
  /// </summary>
  private void StartEventTracking( EMeleeTrack eTrack, float fStartAnimTime )
  {
    m_CurrentEventTrack = m_CurrentSequence.GetTrack( eTrack );
    if( m_CurrentEventTrack != null )
    {
      m_abEventFired = new bool[ m_CurrentEventTrack.EventList.Count ];
      for( int i = 0; i < m_abEventFired.Length; i++ )
      {
        m_abEventFired[ i ] = ( m_CurrentEventTrack.EventList[ i ].Time <= fStartAnimTime );
      }
    }
  }

  private void UpdateEventTracking( float fAnimTime )
  {
    for( int i = 0; i < m_CurrentEventTrack.EventList.Count; i++ )
    {
      if( !m_abEventFired[ i ] )
      {
        MeleeAnimTrackEvent anEvent = m_CurrentEventTrack.EventList[ i ];
        if( fAnimTime >= anEvent.Time )
        {
          m_abEventFired[ i ] = true;
          switch( anEvent.EventType )
          {
            case EMeleeTrackEvent.Impact:
              // An Impact reached before the outcome is decided is unmarked, so it is retried
              // every frame until the state becomes Success or Failure.
              if( m_eActionState == EMeleeActionState.Waiting || m_eActionState == EMeleeActionState.Active )
              {
                m_abEventFired[ i ] = false;
              }
              else
              {
                ProcessImpact();
              }
              break;
            case EMeleeTrackEvent.Audio:
              PTAudio.GetInstance().Play( anEvent.SoundID, m_vWorldCentrePoint, anEvent.Volume, anEvent.Looping, GetTransform( anEvent.SoundPos, anEvent.CustomSoundPosBoneIndex ) );
              break;
            case EMeleeTrackEvent.StopLoopingAudio:
              PTAudio.GetInstance().StopLoopingSound( anEvent.SoundID );
              break;
            case EMeleeTrackEvent.PlayerFX:
              CharacterEffects effs = m_Player.GetComponent<CharacterEffects>();
              if( effs != null )
              {
                effs.Spawn( anEvent.EffectID );
              }
              break;
            case EMeleeTrackEvent.EnemyFX:
              CharacterEffects effs2 = m_EnemyAttackable.GetComponent<CharacterEffects>();
              if( effs2 != null )
              {
                effs2.Spawn( anEvent.EffectID );
              }
              break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Returns null for any sound position not listed.
  /// </summary>
  private Transform GetTransform( EMeleeTrackSoundPos soundPos, int customBoneIndex )
  {
    Transform transform = null;
    switch( soundPos )
    {
      case EMeleeTrackSoundPos.PlayerWeapon:
        transform = GetWeaponTransform();
        break;
      case EMeleeTrackSoundPos.PlayerBody:
        transform = GetChestTransform();
        break;
      case EMeleeTrackSoundPos.EnemyWeapon:
        transform = GetOpponent().GetComponent<MeleeEnemy>().GetWeaponTransform();
        break;
      case EMeleeTrackSoundPos.EnemyBody:
        transform = GetOpponent().GetComponent<MeleeEnemy>().GetChestTransform();
        break;
      case EMeleeTrackSoundPos.EnemyCustom:
        transform = GetOpponent().GetComponent<MeleeEnemy>().GetCustomTransform( customBoneIndex );
        break;
    }
    return transform;
  }

  public Transform GetChestTransform()
  {
    return ChestTransform;
  }

  public Transform GetWeaponTransform()
  {
    return WeaponTransform;
  }

  /// <summary>
  /// The inverse of the melee time scale; for example, a scale of 0.8 gives 1.25.
  /// </summary>
  public float InvMeleeTimeScale()
  {
    float fInvMeleeTimescale = 1f;
    if( null != m_MeleeDef )
    {
      fInvMeleeTimescale = 1f / m_MeleeDef.m_OverallTimeScale;
    }
    return fInvMeleeTimescale;
  }

  /// <summary>
  /// Uses the offset stored on the last frame inside the window, not the current timer.
  /// </summary>
  public bool IsMeleeMarkerInHitWindow()
  {
    bool bInHitWindow = false;
    if( m_fActionTimeOffset >= ( -m_fActionWindowInputTime ) && m_fActionTimeOffset <= m_fActionWindowInputTime )
    {
      bInHitWindow = true;
    }
    return bInHitWindow;
  }
};
