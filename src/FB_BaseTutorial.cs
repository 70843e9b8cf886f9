/*
 * Tutorial base that holds the state its stages share through m_parentTutorial: the target
 * attackable object, a threat indicator and the game-feature settings saved before the tutorial.
 * It reports start, completion and abort to analytics, keyed by the GameObject's name.
 */
using UnityEngine;

public class FB_BaseTutorial : PTTutorial
{
	public AttackableObject AttackableObject;
	public HUDThreatIndicator ThreatIndicator;
	public GameFeaturesData GameFeaturesAvailableBeforeTutorial;

	public override void Show()
	{
		base.Show();
		Analytics.GetCastedInstance().GetStatsTracker().OnTutorialStarted();
		Analytics.GetCastedInstance().RecordEvent_TutorialStarted(gameObject.name);
	}

	public override void OnCompleted()
	{
		base.OnCompleted();
		Analytics analytics = Analytics.GetCastedInstance();
		analytics.GetStatsTracker().OnTutorialCompleted();
		analytics.RecordEvent_Tutorial(gameObject.name);
	}

	public override void OnAbort()
	{
		base.OnAbort();
		Analytics analytics = Analytics.GetCastedInstance();
		analytics.RecordEvent_TutorialAborted(gameObject.name, string.Empty);
	}
}
