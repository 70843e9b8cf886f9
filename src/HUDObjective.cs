/*
 * A pooled HUD objective entry. Activate shows it with the neutral icon and plays the tween in,
 * and Deactivate switches to a success or failure icon. Update then holds for two seconds, plays
 * the tween out and returns the object to the pool once that tween has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDObjective : PTPoolable
{
    public EHUDObjectiveLayout Layout;
    public PTTweener Tweener;

    public Image Icon;
    public Sprite ObjectiveIconImage;
    public Sprite SuccessIconImage;
    public Sprite FailureIconImage;

    public Color IconColorNeutral;
    public Color IconColorSuccess;
    public Color IconColorFailure;

    private const float c_fDeactivateTime = 2.0f;
    private float m_fDeactivateTimer;
    private bool m_bDeactivate;

    public virtual void Activate()
    {
        m_fDeactivateTimer = 0.0f;
        m_bDeactivate = false;

        Icon.sprite = ObjectiveIconImage;
        Icon.color = IconColorNeutral;

        Tweener.Play(true);
        gameObject.SetActive(true);
    }

    public void SetIcon( Sprite icon )
    {
        // A null icon falls back to the default objective sprite.
        if( icon == null )
        {
            Icon.sprite = ObjectiveIconImage;
        }
        else
        {
            Icon.sprite = icon;
        }
    }

    public virtual void Deactivate( bool bSuccess )
    {
        if( bSuccess )
        {
            Icon.sprite = SuccessIconImage;
            Icon.color = IconColorSuccess;
        }
        else
        {
            Icon.sprite = FailureIconImage;
            Icon.color = IconColorFailure;
        }

        m_bDeactivate = true;
    }

    public virtual void Update()
    {
        if( m_bDeactivate == true )
        {
            if( m_fDeactivateTimer < c_fDeactivateTime )
            {
                // Time.deltaTime is used, so the two-second hold pauses while the time scale is
                // zero.
                m_fDeactivateTimer += Time.deltaTime;
                if( m_fDeactivateTimer >= c_fDeactivateTime )
                {
                    Tweener.Play( false );
                }
            }
            else
            {
                // The object returns to the pool only after the out tween has stopped at zero or
                // below, so it is not recycled mid-fade.
                if( !Tweener.IsTweening() && Tweener.GetTweenValue() <= 0.0f )
                {
                    PTPoolManager.ReturnToPool( gameObject );
                }
            }
        }
    }
}
