/*
 * A level action that performs one of several one-shot scene effects chosen by Trigger: enabling
 * or disabling an object, playing a legacy Animation clip, triggering a destructible scenery item,
 * damaging the player, toggling a full-screen tutorial vignette, or firing an Animator trigger.
 * Every case finishes on the step it runs. When DisableAtEndOfList is set, the target is
 * deactivated once the owning action list reaches its end.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class LevelAction_Trigger : LevelAction
{
  public enum TriggerType
  {
    EnableObj,
    PlayAnim,
    Destruction,
    PlayerDamage,
    FullscreenVignette,  // m_strParam = vignette widget instance name
    AnimController,
  }
  public TriggerType Trigger;
  public bool DisableAtEndOfList;

  public bool Enable = true;
  public GameObject TargetObj;

  public string AnimName = string.Empty;
  public float DamageToApply;
  
  public string m_strParam = string.Empty; // Generic param. Used by some triggers.
  
  public bool   RandomAnim;
  
  protected override bool Process( float fTimeStep )
  {
    switch (Trigger)
    {
    case TriggerType.EnableObj:
    {
      if (TargetObj)
      {
        TargetObj.SetActive(Enable);
      }
    }
    break;

    case TriggerType.PlayAnim:
    {
      if (TargetObj)
      {
        // The target is activated before its animation is looked up and played.
        TargetObj.SetActive(true);

        Animation tgtAnim = TargetObj.GetComponent<Animation>();
        if (tgtAnim != null)
        {
          // An empty name plays a random clip when RandomAnim is set and the default clip
          // otherwise.
          if (AnimName == string.Empty)
          {
            if( RandomAnim )
            {
              PlayRandomAnim( tgtAnim );
            }
            else
            {
              tgtAnim.Play();
            }
          }
          else
            tgtAnim.Play(AnimName);
        }
      }
    }
    break;

    case TriggerType.Destruction:
    {
      if (TargetObj)
      {
        TargetObj.SetActive(true);

        AttackableSceneryItem destruction = TargetObj.GetComponent<AttackableSceneryItem>();
        if (destruction!= null)
        {
          destruction.Trigger(null);
        }
      }
    }
    break;
    case TriggerType.PlayerDamage:
    {
      Player player = Game.GetInstance().GetPlayer(); 

      // DamageToApply is a percentage of the player's initial HP. Example: 25 with 200 initial HP
      // gives 25 * 0.01 * 200 = 50.
      float damageToApply = DamageToApply * 0.01f * player.GetInitialHP();

      player.DecrementHPForMelee( damageToApply, 0.0f);
    }
    break;
    case TriggerType.FullscreenVignette:
    {
      Game.GetInstance().GetTutorialHUD().ToggleFullScreenVignette(Enable, m_strParam);
    }
    break;
    
    case TriggerType.AnimController:
    {
      if (TargetObj)
      {
        TargetObj.SetActive(true);

        Animator animController = TargetObj.GetComponent<Animator>();
        if (animController != null)
        {
          // AnimName serves here as the Animator trigger name.
          animController.SetTrigger(AnimName);
        }
      }
    }
    break;
    }

    return true;
  }
  
  public override void OnEndOfEventList()
  {
    if( DisableAtEndOfList && TargetObj )
    {
      TargetObj.SetActive(false);
    }
  }
  
	public override string GetEditorName()
  {  
    return "Trigger";  
  }
  
  /// <summary>
  /// Picks uniformly among the clip names AnimUtil reports; the integer Random.Range excludes its
  /// upper bound, so the index stays inside the array.
  /// </summary>
  void PlayRandomAnim( Animation anim )
  {
    string[] names = AnimUtil.GetAnimNames( anim );
    string animToPlay = names[Random.Range(0,names.Length)];
    anim.Play( animToPlay );
  }
}
