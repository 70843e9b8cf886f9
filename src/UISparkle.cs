/*
 * Makes an image twinkle: it stays hidden for a random wait, then over about two thirds of a
 * second fades in and out, grows and shrinks and turns, then hides and waits again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISparkle : MonoBehaviour {

	public Image m_Sprite;
	
	public float	m_WaitMin = 0.5f;
	public float	m_WaitMax = 5.0f;
	public float	m_ScaleMin = 0.5f;
	public float	m_ScaleMax = 1.0f;
	
	private Vector3 m_vInitialScale;
	private float	m_fWaitTimer;
	private float	m_fSparkleTimer;
	private float 	m_fScale;
	
	// Use this for initialization
	void Awake () 
	{
		m_vInitialScale = transform.localScale;
		m_fSparkleTimer = 1.0f;
		m_fWaitTimer = Random.Range( m_WaitMin, m_WaitMax );
		m_fScale = Random.Range( m_ScaleMin, m_ScaleMax );
		
		m_Sprite.enabled = false;
	}
	
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
		float fdt = Time.deltaTime;
		
		if ( m_fWaitTimer > 0.0f )
		{
			m_fWaitTimer -= fdt;
			
			// The sparkle starts in the same frame the wait runs out, with a fresh random scale.
			if ( m_fWaitTimer <= 0.0f )
			{
				m_fSparkleTimer = 1.0f;
				m_fScale = Random.Range( m_ScaleMin, m_ScaleMax );
				m_Sprite.enabled = true;
			}
			else
			{
				return;
			}
		}
		
		m_fSparkleTimer -= fdt * 1.5f;
		
		if ( m_fSparkleTimer >= 0.0f )
		{
			// The sine of the falling timer peaks mid-sparkle: timer 0.5 gives alpha 1, full
			// m_fScale size and 20 degrees of rotation.
			float fAlpha = Mathf.Sin( m_fSparkleTimer * Mathf.PI );
			
			Color col = m_Sprite.color;
			col.a = fAlpha;
			m_Sprite.color = col;
			
			transform.localScale = m_vInitialScale * (fAlpha * m_fScale);
			transform.rotation = Quaternion.Euler( 0.0f, 0.0f, m_fSparkleTimer * 40.0f );
		}
		else
		{
			m_fWaitTimer = Random.Range( m_WaitMin, m_WaitMax );
			
			m_Sprite.enabled = false;
		}
	}
}
