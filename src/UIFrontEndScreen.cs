using UnityEngine;

public class UIFrontEndScreen : UIScreen
{
	[SerializeField]
	private GameObject m_interventionToolTips = null;
		
	[SerializeField]
	private string m_SceneCamera = "Default"; // specify the name here of the ACTUAL camera for the given UIScreen to use, or leave EMPTY if you do not want the screen to transition the camera

	/////////////////////////////////////////////////////////////////////////////////////////////
	public override void BeginEnter() 
	{
		// set up the camera if neccessary
		if( FrontEnd.GetInstance() != null && m_SceneCamera != string.Empty )
		{
			FrontEnd.GetInstance().ChangeCamera( m_SceneCamera, false );
		}
	
		// check for any achievements
		if(GameData.GetInstance().IsPrologueDone())
		{
			AchievementManager.GetInstance().OnPrologueCompleted();
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////////
	public override void InternalEnter( PTUIScreenActivate eScreenActivate )
	{
		base.InternalEnter( eScreenActivate );
	}

	/////////////////////////////////////////////////////////////////////////////////////////////
	public override void InternalBeginExit( PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen )
	{
		base.InternalBeginExit ( eScreenActivate, nextScreen );
	}

	/////////////////////////////////////////////////////////////////////////////////////////////
	public string GetSceneCamera()
	{
		return m_SceneCamera;
	}

	/////////////////////////////////////////////////////////////////////////////////////////////
	public override void Process(float fTimeStep) 
	{
		base.Process(fTimeStep);

		// Once the tooltip tween is fully in, a click plays it back out; when it has fully
		// returned and stopped, the root is hidden.
		if( m_interventionToolTips != null && m_interventionToolTips.activeSelf == true )
		{
			PTTweener toolTipsTweener = m_interventionToolTips.GetComponent<PTTweener>();
			float tweenValue = toolTipsTweener.GetTweenValue();
			if( tweenValue >= 1f )
			{
				if( Input.GetMouseButtonDown( 0 ) )
				{
					toolTipsTweener.Play( false );
				}
			}
			else if( toolTipsTweener.GetRate() == 0.0f && tweenValue <= 0f )
			{
				// end of anim, turn off root stuff
				m_interventionToolTips.SetActive( false );

				// responsible UI screen will make any updates it needs to
				ProcessEndToolTips();
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////////
	public void TriggerInterventionToolTips()
	{
		if( m_interventionToolTips != null )
		{
			m_interventionToolTips.SetActive( true );
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////////
	public virtual void ProcessEndToolTips()
	{}
}
