/*
 * Shows or hides the melee tap hint on entry, depending on a serialized flag, and succeeds in the
 * same call. When showing, it converts the parent MeleeTutorial's threat indicator screen position
 * to canvas coordinates for the hint and opens a background hole at the raw screen position. On
 * the level with ID FD01 it also pulses the indicator and shows a knight image. Hide undoes the
 * shown state only when the flag is set.
 */
using UnityEngine;

public class MeleeTutorial_ToggleMeleeThreatIndicatorTapInfo : PTTutorialStage 
{
	private const string c_FD01_LevelID  = "FD01";
	[SerializeField]
	private bool ShowInfoEnabled = true; 
	private TutorialHUD m_tutHud;
	
	public override void OnEnter()
	{
		base.OnEnter();
		m_tutHud = Game.GetInstance().GetTutorialHUD();
		

		if( ShowInfoEnabled )
		{
			Vector3 v_ThreatIndicatorPosition = (( MeleeTutorial )m_parentTutorial).ThreatIndicator.GetScreenPos();
			// Shifting by half the screen makes the screen centre the origin before canvas
			// conversion; for example, on a 1920x1080 screen the point (960,540) becomes (0,0).
			v_ThreatIndicatorPosition -= new Vector3( Screen.width / 2, Screen.height / 2, 0 );
			Vector2 v_ScreenCoordsToCanvasCoordsPosition = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords( new Vector2( v_ThreatIndicatorPosition.x, v_ThreatIndicatorPosition.y ) );
			
			m_tutHud.SetLocalPositionTapOnMeleeIndicator( v_ScreenCoordsToCanvasCoordsPosition  ); 
			if( GameData.GetInstance().GetSelectedLevel().GetID() == c_FD01_LevelID )
			{
				(( MeleeTutorial )m_parentTutorial).ThreatIndicator.TogglePulsing( true );
				m_tutHud.LoadMeleeKnightImg();
				m_tutHud.ToggleMeleeKnightImg( true );
			}
			m_tutHud.ToggleTapOnMeleeIndicator( true );
			// Adding the half-screen offset back restores the raw screen position, which the
			// background hole takes in place of canvas coordinates.
			m_tutHud.ToggleBackgroundWithHole(true, (Vector2)(v_ThreatIndicatorPosition + new Vector3( Screen.width / 2, Screen.height / 2, 0 ))
			                                  , ETutorialBackgroundHoleScale.Big);
		}
		else
		{
			if( GameData.GetInstance().GetSelectedLevel().GetID() == c_FD01_LevelID )
			{
				(( MeleeTutorial )m_parentTutorial).ThreatIndicator.TogglePulsing( false );
				m_tutHud.ToggleMeleeKnightImg( false ); 
			}
			m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
			m_tutHud.ToggleTapOnMeleeIndicator(false);
		}
		OnSucceeded();
	}
	
	public override bool Process(float fTimeStep) 
	{
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public override void Hide()
	{
		base.Hide();
		
		if( ShowInfoEnabled )
		{
			if( GameData.GetInstance().GetSelectedLevel().GetID() == c_FD01_LevelID )
			{
				(( MeleeTutorial )m_parentTutorial).ThreatIndicator.TogglePulsing( false );
				m_tutHud.ToggleMeleeKnightImg( false );
			}
			m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
			m_tutHud.ToggleTapOnMeleeIndicator(false);
		}
	}
};
