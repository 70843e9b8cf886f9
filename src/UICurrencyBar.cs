/*
 * Drives the top currency bar: soft and hard currency labels, star and patrol medal counts, and
 * shop and menu buttons. Show and Hide only set a target. Update then fades the bar in or out,
 * slides it vertically, and counts each displayed currency toward its target a step per frame.
 * Callers can lock the displayed values with LockDisplay, which snapshots the balances so later
 * spending or rewards stay hidden. RevealCurrency then raises the snapshot step by step.
 * PushLockedState and PopLockedState save and restore these lock flags so that nested callers do
 * not overwrite each other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Holds three lock flags, all unlocked by default. The copy constructor lets PushLockedState keep
/// a saved copy that later edits do not touch.
/// </summary>
class CurrencyBarLockedState
{
	public bool softCurrencyLocked;
	public bool hardCurrencyLocked;
	public bool xpBarLocked;
	
	public CurrencyBarLockedState()
	{
		softCurrencyLocked = false;
		hardCurrencyLocked = false;
		xpBarLocked = false;
	}

	// copy constructor
	public CurrencyBarLockedState( CurrencyBarLockedState src )
	{
		softCurrencyLocked = src.softCurrencyLocked;
		hardCurrencyLocked = src.hardCurrencyLocked;
		xpBarLocked = src.xpBarLocked;
	}
}

/////////////////////////////////////////////////////////////////////////////////////////
public class UICurrencyBar : MonoBehaviour
{
	public UIPlayerLevelDisplay m_playerLevelDisplay;

	public TextMeshProUGUI      m_hardCurrencyValue;
	public TextMeshProUGUI      m_softCurrencyValue;
	public TextMeshProUGUI      m_starCountValue;
	public TextMeshProUGUI		m_patrolCountValue;

	public GameObject			m_currencyPanelAlignObj;
	/// <summary>
	/// Indexed by the soft-currency digit count, clamped to the last element. Element 0 is the base
	/// position, so the array needs at least one entry.
	/// </summary>
	public float[]				m_currencyAlignXFromNumOreDigits;
	/// <summary>
	/// Used whenever the screen aspect ratio is below 3:2. For example, 4:3 gives 1.33, so the
	/// panel is scaled to this value.
	/// </summary>
	public float 				m_currencyPanel43Scale = 0.9f;

	public PTUIScreenButton     m_shopButton;
	public UnityEngine.UI.Image m_shopButtonGlow;
	public PTUIScreenButton		m_VIPButton;
	public PTUIScreenButton		m_IntegrityButton;
	public PTUIScreenButton		m_OptionsButton;

	public RectTransform		m_leftPanelOriginTransform;
	public RectTransform		m_mainBarSectionTransform;
	public int					m_leftSectionWidth; 
	public int					m_leftSectionWidthWithoutOptionsButton; 

	private static UICurrencyBar s_Instance;

	/// <summary>
	/// Starts at 0, so the first visible Update always applies the panel scale.
	/// </summary>
	private float               m_fAspect;
	private float               m_fFade;
	private float               m_fFadeSpeed = 4.0f;
	private bool                m_bVisible;
	private Vector3             m_vInitialPos;
	private float m_glowTimer;

	/// <summary>
	/// Both start at -1, so the first visible frame differs from any non-negative balance and
	/// writes the label.
	/// </summary>
	private int                 m_softCurrency = -1;
	private int                 m_hardCurrency = -1;
	private int					m_softCurrencyToDisplay = -1;
	private int					m_hardCurrencyToDisplay = -1;

	private bool				m_optionsButtonVisible = true;

	/// <summary>
	/// While true, CountTowards snaps straight to the target. It is set on Hide and cleared at the
	/// end of every Update, so the first frame after Hide shows exact values.
	/// </summary>
	private bool                m_bDontAnimateValues = true;

	private bool				m_structuralIntegrityEnabled = true;	// defaults to enabled so we don't break anywhere

	/// <summary>
	/// Holds the lock flags last handled by UpdateCurrencyToDisplay. A snapshot is taken only when
	/// a flag changes from unlocked to locked.
	/// </summary>
	private CurrencyBarLockedState		m_prevLockedState = new CurrencyBarLockedState();
	private CurrencyBarLockedState      m_lockedState = new CurrencyBarLockedState();
	private Stack<CurrencyBarLockedState> m_lockedStateStack = new Stack<CurrencyBarLockedState>();
	
	/////////////////////////////////////////////////////////////////////////////////////////
	private void Awake()
	{
		// Unlike the other singletons, every Awake overwrites the instance, so the last one to
		// wake wins. The bar starts inactive, and its starting local position is kept as the rest
		// point for the slide animation.
		s_Instance = this;

		this.gameObject.SetActive(false);
		m_vInitialPos = this.transform.localPosition;
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public static UICurrencyBar GetInstance()
	{
		return s_Instance;
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void SetShopButtonEnabled( bool enabled )
	{
		m_shopButton.SetInteractable( enabled );
		m_shopButtonGlow.enabled = enabled;
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void SetButtonsEnabled( bool enabled )
	{
		SetShopButtonEnabled( enabled );
		m_VIPButton.SetInteractable( enabled );
		// While structural integrity is disabled, this leaves that button alone. Re-enabling the
		// other buttons therefore does not make it interactable.
		if( m_structuralIntegrityEnabled == true )
		{
			m_IntegrityButton.SetInteractable( enabled );
		}
		m_OptionsButton.SetInteractable( enabled );
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void SetStructuralIntegrityEnabled( bool enabled )
	{
		m_structuralIntegrityEnabled = enabled;

		m_IntegrityButton.SetInteractable( m_structuralIntegrityEnabled );
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void SetOptionsButtonVisible( bool visible )
	{
		m_OptionsButton.gameObject.SetActive( visible );

		// Example: with widths 200 and 150, hiding the button sets offsetMin.x to 150 and moves
		// the left panel to x = -50, closing the gap.
		Vector3 leftSectionPosition = m_leftPanelOriginTransform.anchoredPosition;
		Vector2 mainBarSize = m_mainBarSectionTransform.offsetMin;

		if( visible == true )
		{
			mainBarSize.x = m_leftSectionWidth;
			leftSectionPosition.x = 0;
		}
		else
		{
			mainBarSize.x = m_leftSectionWidthWithoutOptionsButton;
			leftSectionPosition.x = -( m_leftSectionWidth - m_leftSectionWidthWithoutOptionsButton );
		}
			
		m_mainBarSectionTransform.offsetMin = mainBarSize;
		m_leftPanelOriginTransform.anchoredPosition = leftSectionPosition;
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void Show()
	{
		this.gameObject.SetActive(true);
		m_bVisible = true;
		RefreshMedals();
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void Hide( bool bImmediate = false )
	{
		// A non-immediate Hide only clears the visible flag. Update then fades the bar out and
		// deactivates it once the fade reaches 0.
		m_bVisible = false;
		m_bDontAnimateValues = true;
		if( bImmediate )
		{
			this.gameObject.SetActive( false );
			// Resetting the fade makes the next Show start fully off-screen.
			m_fFade = 0.0f;
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void Update()
	{
		float deltaTime = RealTime.deltaTime;

		if(m_bVisible)
		{
			// A fade speed of 4 takes 0.25 seconds to go between 0 and 1.
			m_fFade = Mathf.Min( 1.0f, m_fFade + deltaTime * m_fFadeSpeed );
		}
		else
		{
			m_fFade = Mathf.Max( 0.0f, m_fFade - deltaTime * m_fFadeSpeed );
			if(m_fFade <= 0.0f)
			{
				// Unity stops calling Update on an inactive object, so only Show brings the bar
				// back.
				this.gameObject.SetActive( false );
			}
		}

		if(m_fFade > 0.0)
		{
			// show the options button if we're not in the ship
			bool bOptionsButtonVisible = FrontEnd.GetInstance() != null;
			// The options button is relaid out only when FrontEnd's presence changes, not on every
			// frame.
			if(m_optionsButtonVisible != bOptionsButtonVisible)
			{
				m_optionsButtonVisible = bOptionsButtonVisible;
				SetOptionsButtonVisible(bOptionsButtonVisible);
			}

			float fAspect = (float)Screen.width / (float)Screen.height;
			if(fAspect != m_fAspect)
			{
				m_fAspect = fAspect;
				float fScale = ( m_fAspect >= 3f/2f ? 1.0f : m_currencyPanel43Scale );
				m_currencyPanelAlignObj.transform.localScale = new Vector3( fScale, fScale, fScale );
			}

			Vector3 vPos = m_vInitialPos;
			// At fade 0 the bar sits 150 units above its rest position, and at fade 1 it sits
			// exactly at rest. The eased fade shapes the motion.
			vPos.y = vPos.y + Mathf.Lerp(150.0f, 0.0f, PTMath.EaseIn(m_fFade));
			if(this.transform.localPosition != vPos)
			{
				this.transform.localPosition = vPos;
			}

			var playerData = GameData.GetInstance().GetPlayerData();
			// While a currency is locked, its label follows the snapshot instead of the live
			// balance.
			int softCurrency = m_lockedState.softCurrencyLocked ? m_softCurrencyToDisplay : playerData.GetCurrency( ECurrencyType.Soft );
			int hardCurrency = m_lockedState.hardCurrencyLocked ? m_hardCurrencyToDisplay : playerData.GetCurrency( ECurrencyType.Hard );
	
			if(softCurrency != m_softCurrency)
			{
				m_softCurrency = CountTowards(m_softCurrency, softCurrency);
				m_softCurrencyValue.text = GameText.GetCurrencyString( ECurrencyType.Soft, m_softCurrency);

				// Example: a soft balance of 12345 has 5 digits, so index 5 is used, or the last
				// index if the array is shorter. The offset from element 0 is scaled with the
				// panel, so the 4:3 scale shrinks the shift by the same factor.
				int alignIndex = Mathf.Min( m_softCurrency.ToString().Length, m_currencyAlignXFromNumOreDigits.Length - 1 );
				float alignXOffset = m_currencyAlignXFromNumOreDigits[alignIndex];

				Vector3 newPos = m_currencyPanelAlignObj.transform.localPosition;
				newPos.x = m_currencyAlignXFromNumOreDigits[0] + ( alignXOffset - m_currencyAlignXFromNumOreDigits[0] ) * m_currencyPanelAlignObj.transform.localScale.x;

				m_currencyPanelAlignObj.transform.localPosition = newPos;
			}
			if(hardCurrency != m_hardCurrency)
			{
				m_hardCurrency = CountTowards(m_hardCurrency, hardCurrency);
				m_hardCurrencyValue.text = GameText.GetCurrencyString( ECurrencyType.Hard, m_hardCurrency);
			}

			m_glowTimer += RealTime.deltaTime;
			// The timer wraps every second, so the sine drives the glow alpha from 0.5 up to 1,
			// down to 0 and back once per second.
			if(m_glowTimer > 1.0f)
			{
				m_glowTimer = 0.0f;
			}
			float in01 = Mathf.Sin(m_glowTimer * Mathf.PI * 2) * 0.5f + 0.5f;
			var col = m_shopButtonGlow.color;
			col.a = in01;
			m_shopButtonGlow.color = col;
		}

		m_bDontAnimateValues = false;
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////
	private int CountTowards(int iCurr, int iTarget)
	{
		if(m_bDontAnimateValues)
		{
			return iTarget;
		}

		// The speed is five times the remaining difference per second, never below 150, and each
		// frame moves at least 1 without overshooting. Example: at dt 0.016, a gap of 1000 moves
		// 80, while a gap of 10 uses the 150 floor and moves 2.
		int iDiff = iTarget - iCurr;
		float fAbsDiff = Mathf.Abs((float)iDiff) * 5.0f;
		if(fAbsDiff < 150.0f)
		{
			fAbsDiff = 150.0f;
		}
		float fMove = fAbsDiff * RealTime.deltaTime;

		if(iDiff < 0)
		{
			int iMove = Mathf.Min(-1, (int)(-fMove));
			return Mathf.Max(iCurr + iMove, iTarget);
		}
		else
		{
			int iMove = Mathf.Max(1, (int)(fMove));
			return Mathf.Min(iCurr + iMove, iTarget);
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////
	public void RefreshMedals()
	{
		// Medal counts are refreshed only here and in Show, not in Update, so callers must call
		// this after medals change.
		int starCount = GameDataUnlocking.GetCurrentTotalStars();
		int patrolMedalCount = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();

		m_starCountValue.text = string.Format( GameText.Get( "STR_STAR_MEDALS_X" ), starCount );
		m_patrolCountValue.text = string.Format( GameText.Get( "STR_PATROL_MEDALS_X" ), patrolMedalCount );
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void LockDisplay(bool softCurrency = true, bool hardCurrency = true, bool xpBar = true)
	{
		// Each flag defaults to true; calling with false values unlocks. A snapshot of the balance
		// is taken only for a currency that has just become locked.
		m_lockedState.softCurrencyLocked = softCurrency;
		m_lockedState.hardCurrencyLocked = hardCurrency;
		m_lockedState.xpBarLocked = xpBar;

		m_playerLevelDisplay.SetLocked( xpBar );
		UpdateCurrencyToDisplay();
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void PushLockedState()
	{
		// The current state object is saved, and editing continues on a copy, so LockDisplay calls
		// made after the push leave the saved state intact. A push does not change any flag, so no
		// new snapshot is taken.
		m_lockedStateStack.Push(m_lockedState);
		m_lockedState = new CurrencyBarLockedState(m_lockedState);

		UpdateCurrencyToDisplay();
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void PopLockedState()
	{
		// A pop on an empty stack keeps the current flags. A restored flag that goes from unlocked
		// to locked retakes the snapshot from the current balance. One that goes from locked to
		// unlocked lets Update count toward the live balance.
		if(m_lockedStateStack.Count > 0)
		{
			m_lockedState = m_lockedStateStack.Pop();
			m_playerLevelDisplay.SetLocked( m_lockedState.xpBarLocked );
		}

		UpdateCurrencyToDisplay();
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	private void UpdateCurrencyToDisplay()
	{
		if(m_prevLockedState.softCurrencyLocked != m_lockedState.softCurrencyLocked)
		{
			m_prevLockedState.softCurrencyLocked = m_lockedState.softCurrencyLocked;
			if(m_lockedState.softCurrencyLocked == true)
			{
				var playerData = GameData.GetInstance().GetPlayerData();
				m_softCurrencyToDisplay = playerData.GetCurrency( ECurrencyType.Soft );
			}
		}

		if(m_prevLockedState.hardCurrencyLocked != m_lockedState.hardCurrencyLocked)
		{
			m_prevLockedState.hardCurrencyLocked = m_lockedState.hardCurrencyLocked;
			if(m_lockedState.hardCurrencyLocked == true)
			{
				var playerData = GameData.GetInstance().GetPlayerData();
				m_hardCurrencyToDisplay = playerData.GetCurrency( ECurrencyType.Hard );
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void RevealCurrency(ECurrencyType curType, int count)
	{
		if(curType == ECurrencyType.Soft)
		{
			var playerData = GameData.GetInstance().GetPlayerData();
			// Example: with a snapshot of 100 and a balance of 150, revealing 30 shows 130, and
			// revealing 30 again stops at 150. Any type other than Soft updates the hard currency.
			m_softCurrencyToDisplay = Mathf.Min(m_softCurrencyToDisplay + count, playerData.GetCurrency( ECurrencyType.Soft ));
		}
		else
		{
			var playerData = GameData.GetInstance().GetPlayerData();
			m_hardCurrencyToDisplay = Mathf.Min(m_hardCurrencyToDisplay + count, playerData.GetCurrency( ECurrencyType.Hard ));
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public Vector3 GetCurrencySpewDestination( ECurrencyType type )
	{
		Vector3 vDest;
		if(type == ECurrencyType.Hard)
		{
			// Returns the world position 32 local units to the right of the label's origin. Any
			// type other than Hard resolves to the soft currency label.
			vDest = m_hardCurrencyValue.transform.TransformPoint(new Vector3(32.0f, 0.0f, 0.0f));
		}
		else
		{
			vDest = m_softCurrencyValue.transform.TransformPoint(new Vector3(32.0f, 0.0f, 0.0f));
		}

		return vDest;
	}
}
