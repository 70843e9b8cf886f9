/*
 * Pooled floating combat text that Init places at a world point and styles by Style and the crit
 * flag. Each Update projects that point through the main camera into HUD canvas coordinates and
 * adds a ballistic screen offset. The label fades during the final 0.25 s, and the object returns
 * itself to the pool once the timer drops below zero. Melee and CriticalStrike both fall into the
 * last style branch.
 */
using UnityEngine;
using TMPro;

public class HUDCombatText : PTPoolable
{
	public TextMeshProUGUI		Label;

	public enum Style
	{
		Default,
		Melee,
		RapidFire,
		CriticalStrike
	};

	Camera			m_Cam;
	HUD				m_HUD;
	Vector2			m_vScreenOfs	= Vector2.zero;
	Vector2			m_vScreenVel	= Vector2.zero;
	Vector2			m_vScreenAcc	= Vector2.zero;
	Vector3			m_vWorldPos;
	float			m_fDuration;
	float			m_fTimer;
	bool			m_bCrit;
	float			m_fCritBounce;

	public override void	OnAllocFromPool()
	{
	}

	public override void	OnReturnToPool()
	{
		m_fTimer	= m_fDuration;
	}

	void	Update()
	{
		Vector3	vWorldPos	= m_Cam.WorldToScreenPoint( m_vWorldPos );
		Vector2	vScreenPos	= m_HUD.ScreenCoordsToCanvasCoords( new Vector2( vWorldPos.x, vWorldPos.y ) );

		// The step is zero while the time scale is 0, so the text freezes in place when the game
		// is paused.
		float fStep = Time.timeScale > 0 ? RealTime.deltaTime : 0.0f;

		// Offset takes the old velocity before acceleration is added. For Default that is 250 up
		// with -200 pull, so the text rises and slows over its second.
		m_vScreenOfs	+= m_vScreenVel * fStep;
		m_vScreenVel	+= m_vScreenAcc * fStep;

		vScreenPos.x	+= m_vScreenOfs.x;
		vScreenPos.y	+= m_vScreenOfs.y;

		this.transform.localPosition	= vScreenPos;

		m_fTimer	-= fStep;

		Color	col		= Label.color;
		// Alpha is timer times 4, clamped, so the label stays opaque until 0.25 s remain.
		col.a			= Mathf.Clamp( m_fTimer * 4.0f, 0.0f, 1.0f );

		Label.color		= col;

		if ( m_fCritBounce > 0.0f )
		{
			// The bounce runs on Time.deltaTime rather than fStep and goes from 1 to 0 in one
			// third of a second. Scale peaks at 1.75 when the bounce is 0.5.
			m_fCritBounce	= Mathf.Max( 0.0f, m_fCritBounce -= Time.deltaTime * 3.0f );

			float	fScale	= 1.0f + Mathf.Sin( m_fCritBounce * Mathf.PI ) * 0.75f;
			this.transform.localScale	= new Vector3( fScale, fScale, fScale );
		}

		if ( m_fTimer < 0.0f )
		{
			PTPoolManager.ReturnToPool( this.gameObject );
		}
	}

	public void	Init( Vector3 vWorldPos, string strMsg, Style eStyle, bool bCrit )
	{
		m_HUD	= Game.GetInstance().GetHUD();
		m_Cam	= Game.GetInstance().GetCameraManager().GetMainCamera();

		Label.text		= strMsg;

		m_vWorldPos		= vWorldPos;

		m_vScreenOfs	= Vector2.zero;

		if ( eStyle == Style.Default)
		{
			m_fDuration			= 1.0f;

			Label.fontSize		= 50.0f;

			m_vScreenAcc	= new Vector2( 0.0f, -200.0f );
			m_vScreenVel	= new Vector2( 0.0f, 250.0f );

			this.transform.SetAsFirstSibling();
		}
		else if (eStyle == Style.RapidFire)
		{
			m_fDuration			= 0.5f;

			Label.fontSize		= 38.0f;

			m_vScreenAcc	= new Vector2( 0.0f, -300.0f );
			m_vScreenVel	= new Vector2( Random.Range( -300.0f, 300.0f ), Random.Range( 150, 320.0f ) );
		}
		else
		{
			m_fDuration			= 1.5f;

			Label.fontSize		= 100.0f;

			m_vScreenAcc		= new Vector2( 0.0f, -100.0f );
			m_vScreenVel		= new Vector2( 0.0f, 275.0f );

			this.transform.SetAsFirstSibling();
		}

		if ( bCrit )
		{
			Label.color			= Color.yellow;
			Label.fontSize		*= 1.5f;
			this.transform.SetAsFirstSibling();

			// A crit lengthens the life, so a Default crit goes from 1.0 s to 1.5 s with font size
			// 75.
			m_fDuration			*= 1.5f;

			m_fCritBounce		= 1.0f;
		}
		else
		{
			m_fCritBounce		= 0.0f;
			Label.color			= Color.white;
		}


		m_fTimer	= m_fDuration;

		// Runs one Update at once so the text is positioned before it is first drawn.
		Update();
	}
}
