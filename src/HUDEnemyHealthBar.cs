/*
 * Shows the health bar of the enemy that AttackableObjectManager currently reports. When that
 * reference changes, a valid target shows the bar at full opacity with a faction icon and a level
 * label, and a null or invalid one starts a fade-out. Every call then fades a hidden bar and
 * refreshes the fill from the target's HP. Reset hides everything and runs from Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDEnemyHealthBar : MonoBehaviour
{
	/// <summary>
	/// The HP fraction is mapped into this range, so half HP gives 0.045 + 0.94 × 0.5 = 0.515.
	/// </summary>
	private const float k_fBarFillMin = 0.045f;
	private const float k_fBarFillMax = 0.985f;

	public Image m_barFill;
	public TextMeshProUGUI m_barLabel;
	public CanvasGroup m_barRoot;
	public Image m_iconOrk;
	public Image m_iconChaos;
	public Image m_iconNeutral;

	private AttackableObjectReference	m_EnemyForHealthBar;
	private bool						m_visible;
	private float						m_fade;

	public void	Awake()
	{
		Reset();
	}

	public void	Reset()
	{
		m_EnemyForHealthBar = null;
		m_barRoot.gameObject.SetActive( false );
		m_iconOrk.gameObject.SetActive( false );
		m_iconChaos.gameObject.SetActive( false );
		m_iconNeutral.gameObject.SetActive( false );
		m_barFill.fillAmount	= 0;

		m_fade					= 0.0f;
		m_visible				= false;
	}

	public void	Process()
	{
		AttackableObjectReference	objRef	= AttackableObjectManager.GetCurrentEnemyForHealthBar();

		// Icons and the label are rebuilt only when the reported target changes.
		if ( objRef != m_EnemyForHealthBar )
		{
			m_EnemyForHealthBar	= objRef;

			// If the attackable is no longer valid, fade out
			if (objRef == null || !objRef.IsValid())
			{
				// m_fade stays as it was, so the fade below runs. Clearing the reference skips the
				// fill update, so the bar holds its last fill while fading.
				m_visible = false;
				m_EnemyForHealthBar = null;
			}
			else
			{
				FactionType fac				= objRef.Attackable.Faction;

				bool bOrk					= fac == FactionType.Ork;
				bool bChaos					= fac == FactionType.Chaos;
				// Any faction other than Ork or Chaos shows the neutral icon.
				bool bNeutral				= !bOrk && !bChaos;

				m_iconOrk.gameObject.SetActive( bOrk );
				m_iconChaos.gameObject.SetActive( bChaos );
				m_iconNeutral.gameObject.SetActive( bNeutral );

				m_visible					= true;
				m_fade						= 1.0f;
				m_barRoot.gameObject.SetActive( true );
				m_barRoot.alpha				= m_fade;

				// The localized STR_LEVELABBREVIATED string is the format, taking the localized
				// name as argument 0 and the level as argument 1.
				m_barLabel.text = string.Format( GameText.Get( "STR_LEVELABBREVIATED" ), GameText.Get( objRef.Attackable.DisplayName ), objRef.Attackable.GetLevel() );
			}
		}
		

		if ( m_fade > 0.0f && ( !m_visible ) )
		{
			// Fades at 4 per second, going from 1 to 0 in 0.25 s, then deactivates the root.
			m_fade				= Mathf.Max( 0.0f, m_fade - Time.deltaTime * 4.0f );
			m_barRoot.alpha		= m_fade;

			if ( m_fade <= 0.0f )
			{
				m_barRoot.gameObject.SetActive( false );
			}
		}

		if ( m_EnemyForHealthBar != null)
		{
			if ( m_EnemyForHealthBar.IsValid())
			{
				AttackableObject	obj	= m_EnemyForHealthBar.Attackable;
				float	fInit			= obj.GetInitialHP();

				// A zero initial HP would divide by zero, so the fill is left unchanged.
				if ( fInit > 0.0f )
				{
					float	fHP				= obj.GetHP() / fInit;

					// Zero or negative HP shows an empty bar instead of the minimum fill.
					if ( fHP <= 0.0f )
					{
						m_barFill.fillAmount	= 0;
					}
					else
					{
						m_barFill.fillAmount	= Mathf.Lerp( k_fBarFillMin, k_fBarFillMax, fHP );
					}
				}
			}
			else
			{
				m_barFill.fillAmount		= 0;
			}
		}
	}
}
