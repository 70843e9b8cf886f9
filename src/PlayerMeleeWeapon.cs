/*
 * Drives the visual state of a held melee weapon: it swaps between active and inactive models,
 * toggles exhaust smoke, scrolls the blade texture while active, and picks which animation system
 * a power fist uses. SetActive either applies a state at once or stores it with a countdown that
 * Update applies later, so the two methods share the pending state and the timer. Awake starts
 * every instance inactive and in Mecanim mode, and OnAttach registers the weapon on the Player
 * found on the given root.
 */
using UnityEngine;

public class PlayerMeleeWeapon : MonoBehaviour {

	[Header("Chainsword-specific")]
	public GameObject				m_InactiveObject;
	public GameObject				m_ActiveObject;
	public ParticleSystem			m_ExhaustSmoke;
	public Renderer					m_UVScrollingBlade;
	
	[Header("PowerFist-specific")]
	public Animation				m_PowerFistAnimation;
	public Animator					m_PowerFistAnimator;
	
	public float					m_UVScrollRate = 2.0f;
	
	private bool					m_weaponActive;
	private Vector4					m_vUVScroll = new Vector4(1.0f, 1.0f, 0.0f, 0.0f);
	private bool					m_delayedToggleState;
	private float					m_delayTimer;

	// Use this for initialization
	private void Awake()
	{
		SetActive(false);
		SwitchToMecanimMode();
	}

	private void Start()
	{
		// Handle multiple calls to initialize
		if (Game.GetInstance() != null)
		{
		    AudioBankSetup bank = GetComponent<AudioBankSetup>();
		    if( bank != null )
		        bank.Initialize();
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if ( m_weaponActive && m_UVScrollingBlade != null )
		{
			m_vUVScroll.w += Time.deltaTime*m_UVScrollRate;
			if ( m_vUVScroll.w > 1.0f )
			{
				// Wrapping keeps the offset between 0 and 1 so it does not grow without bound; for
				// example, 1.03 becomes 0.03.
				m_vUVScroll.w -= 1.0f;
			}
			// _MainTex_ST holds tiling in x and y and offset in z and w, so the tiling stays at
			// 1,1 while the w offset scrolls.
			m_UVScrollingBlade.material.SetVector("_MainTex_ST", m_vUVScroll);
		}
		
		if( m_delayTimer > 0.0f )
		{
			m_delayTimer -= Time.deltaTime;
			if(m_delayTimer <= 0.0f)
			{
				// SetActive is called here with no delay, so it applies the stored state and
				// zeroes the timer, and the countdown fires only once.
				SetActive(m_delayedToggleState);
			}
		}
	}
	
	public void SetActive( bool enable, float delay = 0.0f )
	{
		// A delayed call only records the request. A later delayed call replaces it, and a later
		// immediate call cancels it by clearing the timer below.
		if(delay > 0.0f)
		{
			m_delayedToggleState = enable;
			m_delayTimer = delay;
			return;
		}
		
		m_delayTimer = 0.0f;
		
		if(m_ActiveObject)
		{
			m_ActiveObject.SetActive(enable);
		}
		
		if(m_InactiveObject)
		{
			m_InactiveObject.SetActive(!enable);
		}
		
		if(m_ExhaustSmoke)
		{
			if ( enable )
			{
				m_ExhaustSmoke.gameObject.SetActive( true );
			}
			else
			{
				m_ExhaustSmoke.gameObject.SetActive( false );
			}
		}
		
		m_weaponActive = enable;
	}
	
	public void OnAttach(GameObject playerRoot)
	{
		Player player = playerRoot.GetComponent<Player>();
		if(player != null)
		{
			player.m_MeleeWeapon = this;
		}
	}
	
	public Animation GetPowerFistAnimationComponent()
	{
		return m_PowerFistAnimation;
	}
	
	public Animator GetPowerFistAnimatorComponent()
	{
		return m_PowerFistAnimator;
	}
	
	public bool IsPowerFist()
	{
		return m_PowerFistAnimation != null;
	}
	
	public void SwitchToLegacyAnimMode()
	{
		if ( m_PowerFistAnimator != null )
		{
			m_PowerFistAnimator.enabled = false;
		}
		
		if ( m_PowerFistAnimation != null )
		{
			m_PowerFistAnimation.enabled = true;
		}
	}
	
	public void SwitchToMecanimMode()
	{
		if ( m_PowerFistAnimator != null )
		{
			m_PowerFistAnimator.enabled = true;
		}
		
		if ( m_PowerFistAnimation != null )
		{
			m_PowerFistAnimation.enabled = false;
		}
	}
}
