using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;
using Host;

[Collection("Engine")]
public class HudLevelTests : System.IDisposable
{
	const BindingFlags k_fields = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

	public void Dispose()
	{
		typeof(Game).GetField("s_Instance", k_fields).SetValue(null, null);
		ObjectiveManager.GetInstance().Reset(false);
		EnginePlayer.Reset();
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, k_fields).SetValue(target, value);
	}

	// A script as a scene holds it before it wakes: on an inactive object.
	static T Asleep<T>() where T : Component
	{
		GameObject obj = new GameObject(typeof(T).Name);
		obj.SetActive(false);
		return obj.AddComponent<T>();
	}

	// The running level as the tutorial stages reach it: its player and tutorial HUD.
	static void UseLevel(Player player, TutorialHUD tutorialHUD)
	{
		Game game = Asleep<Game>();
		SetField(game, "m_Player", player);
		SetField(game, "m_TutorialHUD", tutorialHUD);
		typeof(Game).GetField("s_Instance", k_fields).SetValue(null, game);
	}

	static LevelAction_Wait TimedWait(float fSeconds)
	{
		LevelAction_Wait wait = new LevelAction_Wait();
		wait.Condition = ELevelAction_WaitCondition.Time;
		wait.Duration = fSeconds;
		return wait;
	}

	[Fact]
	public void KeyEventSubscriptionsKeepTheirOrderThroughSerialization()
	{
		KeyEventSubList list = new KeyEventSubList();
		List<KeyEventSub> subs = list.GetKeyEventSubs();
		KeyEventSub first = new KeyEventSub_Cue();
		KeyEventSub command = new KeyEventSub_Command();
		KeyEventSub second = new KeyEventSub_Cue();
		subs.Add(first);
		subs.Add(command);
		subs.Add(second);

		ISerializationCallbackReceiver receiver = list;
		receiver.OnBeforeSerialize();
		Assert.Equal(2, list.m_KeyEventSubs_Cue.Count);
		receiver.OnAfterDeserialize();

		Assert.Equal(new[] { first, command, second }, list.GetKeyEventSubs());
		Assert.Empty(list.m_Types);
	}

	[Fact]
	public void SequencerRunsItsActionsOneAfterAnother()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.05f;
		LevelActionSequencer sequencer = new GameObject("sequence").AddComponent<LevelActionSequencer>();
		sequencer.GetLevelActions().Add(TimedWait(0.1f));
		sequencer.GetLevelActions().Add(TimedWait(0.1f));

		sequencer.Begin();
		// Each frame runs only the first unfinished action, so the second wait starts on frame 3.
		EnginePlayer.RunFrames(3);
		Assert.True(sequencer.IsProcessing);
		Assert.Single(sequencer.GetLevelActions());
		EnginePlayer.RunFrames(1);
		Assert.True(sequencer.IsFinished);
	}

	// A sequence begun with no actions is done on its first frame.
	[Fact]
	public void SequencerWithNoActionsFinishesOnItsFirstFrame()
	{
		EnginePlayer.Reset();
		LevelActionSequencer sequencer = new GameObject("sequence").AddComponent<LevelActionSequencer>();
		sequencer.GetLevelActions();

		sequencer.Begin();
		EnginePlayer.RunFrames(1);
		Assert.True(sequencer.IsFinished);
		Assert.Equal(0, EnginePlayer.ExceptionCount);
	}

	[Fact]
	public void CutsceneCountsAsActiveWhilePlayingUntilRemoved()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.05f;
		CutsceneSequencer cutscene = new GameObject("cutscene").AddComponent<CutsceneSequencer>();
		cutscene.GetLevelActions().Add(TimedWait(1f));
		Assert.False(CutsceneSequencer.IsActive);

		cutscene.Begin();
		EnginePlayer.RunFrames(2);
		Assert.True(CutsceneSequencer.IsActive);

		Object.Destroy(cutscene.gameObject);
		EnginePlayer.RunFrames(1);
		Assert.False(CutsceneSequencer.IsActive);
	}

	[Fact]
	public void LevelActionsKeepTheirOrderThroughSerialization()
	{
		LevelActionList list = new LevelActionList();
		LevelAction first = TimedWait(1f);
		LevelAction ui = new LevelAction_UI();
		LevelAction second = TimedWait(2f);
		list.m_LevelActions.Add(first);
		list.m_LevelActions.Add(ui);
		list.m_LevelActions.Add(second);

		ISerializationCallbackReceiver receiver = list;
		receiver.OnBeforeSerialize();
		Assert.Equal(new[] { "LevelAction_Wait", "LevelAction_UI", "LevelAction_Wait" }, list.m_Types);
		receiver.OnAfterDeserialize();

		Assert.Equal(new[] { first, ui, second }, list.GetLevelActions());
		Assert.Empty(list.m_LevelActions_Wait);
	}

	[Fact]
	public void ShieldBlockStageAsksForEveryBlockAgainWhenReentered()
	{
		EnginePlayer.Reset();
		GameObject dialog = new GameObject("top dialog");
		dialog.AddComponent<PTTextMeshPro>();
		PTTextStringID dialogText = dialog.AddComponent<PTTextStringID>();
		TutorialHUD tutorialHUD = Asleep<TutorialHUD>();
		tutorialHUD.m_LargeTopDialog = dialog;
		Player player = Asleep<Player>();
		UseLevel(player, tutorialHUD);
		ShieldTutorial_BlockShieldXTimes stage = Asleep<ShieldTutorial_BlockShieldXTimes>();
		SetField(stage, "m_shieldBlockTimes", 2);
		SetField(stage, "StringIDMultiBlock", "blocks left");
		SetField(stage, "StringIDSingleBlock", "one block left");

		stage.OnEnter();
		player.OnTapShieldThreatIndicator();
		player.OnTapShieldThreatIndicator();
		Assert.True(stage.Process(0f));
		stage.OnExit();

		// Entered again (a restart or a failure link back), the stage wants both blocks again.
		stage.OnEnter();
		Assert.True(dialog.activeSelf);
		Assert.Equal("blocks left", dialogText.StringID);
	}

	// RS01 being played, the level's tutorial action for the cannon names a target no longer there (as
	// one the player has already killed): no tutorial opens, and the back button still pauses.
	[Fact]
	public void TutorialWithItsTargetGoneLeavesThePauseButtonUp()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played();
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "UICampaignMissionButton.SelectThisMission",
				"UIActions_Missions.EnterMission", "LoadingScreenContent.ContinueButtonPressed");
			LevelActionSequencer sequencer = new GameObject("tutorial").AddComponent<LevelActionSequencer>();
			LevelAction_UI show = new LevelAction_UI();
			show.Command = LevelActionUICommand.ShowTutorialScreen;
			show.m_tutorialScreen = TutorialScreen.CannonWeapon;
			show.m_targetID = "killed";
			sequencer.GetLevelActions().Add(show);

			sequencer.Begin();
			EnginePlayer.RunFrames(2);
			HostRun.Act(log, "back");
			Assert.True(Boot.Screen == "PauseMenu", log.ToString());
		});
	}

	static T Part<T>(Component owner) where T : Component
	{
		GameObject part = new GameObject(typeof(T).Name);
		part.transform.SetParent(owner.transform);
		return part.AddComponent<T>();
	}

	// An objective to stop two units, begun, with the HUD widget the HUD would have handed it.
	static ObjectiveStopUnits BegunStopUnits(int missesAllowed)
	{
		EnginePlayer.Reset();
		ObjectiveManager.GetInstance().Reset(false);
		ObjectiveStopUnits stop = new GameObject("stop units").AddComponent<ObjectiveStopUnits>();
		stop.m_NumUnitsToStop = 2;
		stop.m_MissesAllowed = missesAllowed;
		HUDObjectivePercentageBar bar = Asleep<HUDObjectivePercentageBar>();
		bar.CounterLabel = Part<TextMeshProUGUI>(bar);
		bar.BarFill = Part<Image>(bar);
		bar.Icon = Part<Image>(bar);
		typeof(Objective).GetField("m_HUDObjective", k_fields).SetValue(stop, bar);
		typeof(Objective).GetField("m_eState", k_fields).SetValue(stop, EObjectiveState.Active);
		stop.enabled = true;
		return stop;
	}

	[Fact]
	public void StopUnitsObjectiveCountsAKilledUnitsRemovalAsNoMiss()
	{
		ObjectiveStopUnits stop = BegunStopUnits(0);
		// Units with no health left: killed, as the kill reports them.
		AttackableObject first = Asleep<AttackableObject>();
		AttackableObject second = Asleep<AttackableObject>();

		ObjectiveManager.GetInstance().OnAttackableObjectEvent(EObjectiveAttackableEvent.AttackableKilled, first);
		// The wreck of the first is cleared away, as every killed unit is once its death is played.
		ObjectiveManager.GetInstance().OnAttackableObjectEvent(EObjectiveAttackableEvent.AttackableDespawned, first);
		ObjectiveManager.GetInstance().OnAttackableObjectEvent(EObjectiveAttackableEvent.AttackableKilled, second);
		EnginePlayer.RunFrames(1);

		Assert.True(stop.IsSucceeded());
	}

	// Of two units to stop with one allowed through, one through and the other killed is a success.
	[Fact]
	public void StopUnitsObjectiveSucceedsWithTheAllowedMissThrough()
	{
		ObjectiveStopUnits stop = BegunStopUnits(1);
		AttackableObject through = Asleep<AttackableObject>();
		SetField(through, "m_fCurrentHP", 10f);
		AttackableObject killed = Asleep<AttackableObject>();

		ObjectiveManager.GetInstance().OnAttackableObjectEvent(EObjectiveAttackableEvent.AttackableDespawned, through);
		ObjectiveManager.GetInstance().OnAttackableObjectEvent(EObjectiveAttackableEvent.AttackableKilled, killed);
		EnginePlayer.RunFrames(1);

		Assert.True(stop.IsSucceeded());
	}
}
