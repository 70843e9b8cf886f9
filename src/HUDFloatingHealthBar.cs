/*
 * Pooled health bar that follows an attackable in screen space and is owned by
 * HUDFloatingHealthBars. OnAllocFromPool caches the HUD and camera, so the bar must come from the
 * pool before Init links it and starts its lifetime. Each Update removes the bar through its
 * parent when the target becomes invalid, the lifetime runs out or melee mode is on. Otherwise
 * Update places the bar over the target and sets its fill and alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDFloatingHealthBar : PTPoolable
{
	const float		k_fMinFill	= 0.05f;
	const float		k_fMaxFill	= 0.95f;

	public Image		m_barFill;
	public CanvasGroup	m_canvasGroup;

	AttackableObjectReference	m_attackableRef;
	HUDFloatingHealthBars		m_parent;
	float						m_lifeTime;
	HUD							m_HUD;
	Camera						m_Cam;

	public void	ResetTimer()
	{
		// The lifetime is counted down at double rate, so 3.0 lasts 1.5 s; ActivateBar calls this
		// again to extend it.
		m_lifeTime	= 3.0f;
	}

	public void	Init( HUDFloatingHealthBars parent, AttackableObjectReference atkRef )
	{
		m_parent		= parent;
		m_attackableRef	= atkRef;
		ResetTimer();
		Update();
	}

	public override void OnAllocFromPool()
	{
		m_HUD = Game.GetInstance().GetHUD();
		m_Cam = Game.GetInstance().GetCameraManager().GetMainCamera();
	}

	public AttackableObjectReference	GetAttackableRef()
	{
		return m_attackableRef;
	}

	void	Update()
	{
		if ( !m_attackableRef.IsValid() )
		{
			m_parent.RemoveBar( this );
			return;
		}

		// Counting down before the expiry check means a bar with lifetime just above zero is
		// removed this frame.
		m_lifeTime -= Time.deltaTime * 2.0f;

		if ( m_lifeTime < 0.0f )
		{
			m_parent.RemoveBar( this );
			return;
		}

		if (Game.GetInstance().IsInMeleeMode())
		{
			m_parent.RemoveBar(this);
			return;
		}

		Vector3	vPos		= m_attackableRef.Attackable.GetWorldHealthBarPos();

		Vector3	vWorldPos	= m_Cam.WorldToScreenPoint( vPos );
		
		Vector2	vOrigScreenPos	= new Vector2( vWorldPos.x, vWorldPos.y );

		Vector2	vCanvasPos		= m_HUD.ScreenCoordsToCanvasCoords( vOrigScreenPos );

		// A point behind the camera has negative z, so its projection would be mirrored; pushing y
		// to 5000 moves the bar off the canvas.
		if ( vWorldPos.z < 0.0f )
		{
			vCanvasPos.y	= 5000.0f;
		}

		this.transform.localPosition	= vCanvasPos;

		float	fHP				= m_attackableRef.Attackable.GetHP();
		float	fInit			= m_attackableRef.Attackable.GetInitialHP();

		float	fHPPercent		= fHP / fInit;

		// Lerp clamps the fraction, so half HP gives 0.05 + 0.9 × 0.5 = 0.5.
		m_barFill.fillAmount	= Mathf.Lerp( k_fMinFill, k_fMaxFill, fHPPercent );

		// A dead target's lifetime is capped at 1, which leaves a 0.5 s fade.
		if ( m_attackableRef.Attackable.IsDead() && m_lifeTime > 1.0f )
		{
			m_lifeTime	= 1.0f;
		}

		// During the final unit of lifetime, alpha equals the lifetime, fading the bar out.
		if ( m_lifeTime < 1.0f )
		{
			m_canvasGroup.alpha		= m_lifeTime;
		}
		else
		{
			m_canvasGroup.alpha		= 1.0f;
		}
	}
}
