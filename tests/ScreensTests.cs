/*
 * Tests that drive screens, dialogs and helpers directly instead of tapping through from Home.
 * They build GameObjects by hand, write private fields and call private methods through
 * reflection, feed fake touches through Input.SetTouches, and check the numbers that result.
 * Touches, master volume and the music list are global, so the tests that change them put them
 * back at the end. Sharing the Engine collection keeps xUnit from running these tests in parallel
 * with the other tests in that collection.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ScreensTests
{
	/// <summary>
	/// Builds one finger's touch. A zero movement gives Stationary and any other movement gives
	/// Moved, so a test can hold one finger still as the pivot.
	/// </summary>
	static Touch Finger(int id, Vector2 position, Vector2 moved)
	{
		Touch touch = new Touch();
		touch.fingerId = id;
		touch.position = position;
		touch.deltaPosition = moved;
		touch.phase = (moved == Vector2.zero) ? TouchPhase.Stationary : TouchPhase.Moved;
		return touch;
	}

	/// <summary>
	/// Writes a private instance field by name. GetField returns null when no such field exists, so
	/// a renamed field fails here with a NullReferenceException.
	/// </summary>
	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Before GameData is first created, points the persistent data path at a new, uniquely named
	/// temporary folder, so a first initialisation here starts in a folder no other run uses. Once
	/// GameData exists, the path is left as it is and the shared instance is returned.
	/// </summary>
	static GameData Data()
	{
		if (!GameData.IsInitialised())
		{
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ScreensTests-" + System.Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(folder);
			EnginePlayer.PersistentDataPath = folder;
		}
		return GameData.GetInstance();
	}

	[Fact]
	public void PhotoGesturesPinchAndTwist()
	{
		// The fingers were 80 apart, side by side; now 100 apart.
		Input.SetTouches(new[] { Finger(0, new Vector2(100f, 100f), new Vector2(-10f, 0f)), Finger(1, new Vector2(200f, 100f), new Vector2(10f, 0f)) });
		// Calculate reads the touches set just before it and leaves its results in static fields,
		// so each check follows its own Calculate.
		DetectTouchMovement.Calculate();
		Assert.Equal(20f, DetectTouchMovement.pinchDistanceDelta, 3);
		Assert.Equal(0f, DetectTouchMovement.turnAngleDelta, 3);

		// The second finger goes a quarter turn anticlockwise round the first.
		Input.SetTouches(new[] { Finger(0, Vector2.zero, Vector2.zero), Finger(1, new Vector2(0f, 100f), new Vector2(-100f, 100f)) });
		// Finger 1's previous position is (0,100) minus (-100,100), which is (100,0). Both
		// positions are 100 from the pivot, so there is no pinch, and the angle goes from 0 to 90
		// degrees.
		DetectTouchMovement.Calculate();
		Assert.Equal(90f, DetectTouchMovement.turnAngleDelta, 3);
		Assert.Equal(0f, DetectTouchMovement.pinchDistanceDelta, 3);

		// From 170 to -170 degrees is a 20 degree turn, not one of -340.
		Vector2 before = new Vector2(Mathf.Cos(170f * Mathf.Deg2Rad), Mathf.Sin(170f * Mathf.Deg2Rad)) * 100f;
		Vector2 after = new Vector2(Mathf.Cos(-170f * Mathf.Deg2Rad), Mathf.Sin(-170f * Mathf.Deg2Rad)) * 100f;
		// The delta is after minus before, so finger 1's previous position is the 170 degree
		// point.
		Input.SetTouches(new[] { Finger(0, Vector2.zero, Vector2.zero), Finger(1, after, after - before) });
		DetectTouchMovement.Calculate();
		Assert.Equal(20f, DetectTouchMovement.turnAngleDelta, 2);
		// Clears the fake touches so later tests see none.
		Input.SetTouches(null);
	}

	[Fact]
	public void ForgeCastsCloseInAsTheirPistonsStretch()
	{
		GameObject forge = new GameObject("Forge");
		// Unity calls Awake on an inactive object only when it is activated, so the component
		// wakes after the fields below are wired.
		forge.SetActive(false);
		Crafting_Cast cast = forge.AddComponent<Crafting_Cast>();

		GameObject left = new GameObject("Left");
		GameObject right = new GameObject("Right");
		left.transform.localPosition = new Vector3(-50f, 5f, 0f);
		right.transform.localPosition = new Vector3(50f, 5f, 0f);
		RectTransform[] leftPistons = new RectTransform[3];
		RectTransform[] rightPistons = new RectTransform[3];
		for (int i = 0; i < 3; ++i)
		{
			leftPistons[i] = new GameObject("LeftPiston", typeof(RectTransform)).GetComponent<RectTransform>();
			rightPistons[i] = new GameObject("RightPiston", typeof(RectTransform)).GetComponent<RectTransform>();
			leftPistons[i].sizeDelta = new Vector2(10f, 4f);
			rightPistons[i].sizeDelta = new Vector2(10f, 4f);
		}
		SetField(cast, "m_leftCast", left);
		SetField(cast, "m_rightCast", right);
		SetField(cast, "m_leftPistons", leftPistons);
		SetField(cast, "m_rightPistons", rightPistons);
		forge.SetActive(true);

		// Halfway with the default 36: each cast moves 18 towards the middle, each piston grows 18.
		cast.UpdateObjects(0.5f);
		// The casts go from -50 + 18 = -32 and from 50 - 18 = 32, and the pistons from 10 + 18 =
		// 28. The y position and the piston heights are left unchanged.
		Assert.Equal(-32f, left.transform.localPosition.x, 3);
		Assert.Equal(32f, right.transform.localPosition.x, 3);
		Assert.Equal(5f, right.transform.localPosition.y, 3);
		Assert.Equal(28f, leftPistons[2].sizeDelta.x, 3);
		Assert.Equal(28f, rightPistons[0].sizeDelta.x, 3);
		Assert.Equal(4f, rightPistons[0].sizeDelta.y, 3);

		// Going back opens them again from where they started, not from where they are.
		cast.UpdateObjects(0f);
		Assert.Equal(-50f, left.transform.localPosition.x, 3);
		Assert.Equal(10f, rightPistons[1].sizeDelta.x, 3);
	}

	[Fact]
	public void AdConfirmationRunsTheChosenButtonsCallbackAndCloses()
	{
		UIDialog_AdConfirmation dialog = new GameObject("AdConfirmation").AddComponent<UIDialog_AdConfirmation>();
		int yes = 0;
		int no = 0;
		dialog.SetOnPositiveButton(() => ++yes);
		dialog.SetOnNegativeButton(() => ++no);

		// Continue runs only the positive callback and hides the dialog, so the dialog is
		// activated again before each next use.
		dialog.Continue();
		Assert.Equal(1, yes);
		Assert.Equal(0, no);
		Assert.False(dialog.gameObject.activeSelf);

		dialog.gameObject.SetActive(true);
		dialog.Cancel();
		Assert.Equal(1, no);

		// Closed, the dialog forgets the request's callbacks, so its next use fires none of them.
		dialog.gameObject.SetActive(true);
		dialog.Close();
		dialog.gameObject.SetActive(true);
		dialog.Continue();
		dialog.Cancel();
		Assert.Equal(1, yes);
		Assert.Equal(1, no);
	}

	[Fact]
	public void AdRewardContinuesOnlyOnce()
	{
		UIDialog_AdReward dialog = new GameObject("AdReward").AddComponent<UIDialog_AdReward>();
		int revived = 0;
		dialog.SetOnContinuePressed(() => ++revived);

		// The second Continue, after the dialog is shown again, must not run the callback a second
		// time, so the count stays at 1.
		dialog.Continue();
		dialog.gameObject.SetActive(true);
		dialog.Continue();
		Assert.Equal(1, revived);
		Assert.False(dialog.gameObject.activeSelf);
	}

	[Fact]
	public void ScreenAskedForOutsideTheFrontEndWaitsForIt()
	{
		// A bare UIActions outside the front end stores the requested screen as a delayed ID
		// instead of switching, and clearing it leaves an empty string.
		UIActions actions = new GameObject("UIActions").AddComponent<UIActions>();
		actions.GoToScreen("Shop");
		Assert.Equal("Shop", actions.GetDelayedGoToScreenID());
		actions.ClearDelayedGoToScreenID();
		Assert.Equal(string.Empty, actions.GetDelayedGoToScreenID());
	}

	[Fact]
	public void SpendMessagePutsTheCostWhereTheTextAsks()
	{
		UIActions.SpendCurrencyOptions asText = new UIActions.SpendCurrencyOptions();
		asText.descIsText = true;
		string hard5 = GameText.GetCurrencyString(ECurrencyType.Hard, 5);

		// A "{0}" in the text is replaced by the formatted cost, while text without one gets the
		// cost appended after a space. With no text, one nonzero currency gives its own string and
		// two give the dual string.
		Assert.Equal("Unlock for " + hard5 + "?", UIActions.GetSpendMessage("Unlock for {0}?", 5, 0, asText));
		Assert.Equal("Hurry " + hard5, UIActions.GetSpendMessage("Hurry", 5, 0, asText));
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Soft, 30), UIActions.GetSpendMessage(null, 0, 30, new UIActions.SpendCurrencyOptions()));
		Assert.Equal(GameText.GetDualCurrencyString(5, 30), UIActions.GetSpendMessage(null, 5, 30, new UIActions.SpendCurrencyOptions()));

		asText.dontAppendCost = true;
		Assert.Equal("Unlock it", UIActions.GetSpendMessage("Unlock it", 5, 0, asText));

		// Text passed where a string ID is expected is shown as it is.
		Assert.Equal("Repair " + hard5, UIActions.GetSpendMessage("Repair", 5, 0, new UIActions.SpendCurrencyOptions()));
	}

	[Fact]
	public void CustomisationHoldsAColourAboveThePlayersLevelAsLocked()
	{
		// Gold needs level 10: picked by a new player, it is previewed as a locked choice (Unlock
		// shows the requirements) and cannot be kept with Finished.
		Data();
		UIScreen_Customisation screen = new GameObject("Customise").AddComponent<UIScreen_Customisation>();
		// UnlockCheck is private, so it is invoked through reflection with the unlock's ID and its
		// name.
		typeof(UIScreen_Customisation).GetMethod("UnlockCheck", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, new object[] { "UL_COL_GOLD", "Gold" });

		CustomisationLockedSelection locked = (CustomisationLockedSelection)typeof(UIScreen_Customisation).GetField("m_LockedSelection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
		Assert.NotNull(locked);
		Assert.Equal(UnlockState.Locked, locked.m_state);
	}
	[Fact]
	public void PrologueMusicDucksUnderTheFirstNarrationWhileItIsStillFadingIn()
	{
		// As the pre-prologue does: the track fades in to 0.6 and, the narration having started,
		// is brought down to 0.2 at once.
		EnginePlayer.FrameTime = 0.25f;
		// The master volume is saved and set to 1, so the source's volume equals the track's own,
		// and it is restored at the end.
		float master = PTMusic.GetMasterVolume();
		PTMusic.SetMasterVolume(1f);
		PTMusic music = PTMusic.GetInstance();
		AudioClip clip = new AudioClip();
		clip.length = 100f;
		System.Collections.Generic.List<PTMusicData> list = (System.Collections.Generic.List<PTMusicData>)typeof(PTMusic).GetField("m_musicList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(music);
		// Adds a test track to the private music list so PlayMusic can find it by ID; the last
		// entry is removed after the check.
		list.Add(new PTMusicData { ID = "DuckTest", MusicClip = clip });

		music.PlayMusic("DuckTest", true, 0.6f, 1f, 0f, true, 1f);
		music.DecreaseVolume(0.2f, 1f);
		// At 0.25 seconds a frame, 8 frames are 2 seconds.
		EnginePlayer.RunFrames(8);
		// m_current is read through reflection to check the volume of the source that is playing.
		AudioSource source = (AudioSource)typeof(PTMusic).GetField("m_current", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(music);
		Assert.Equal(0.2f, source.volume, 3);

		music.Reset();
		list.RemoveAt(list.Count - 1);
		PTMusic.SetMasterVolume(master);
	}
}
