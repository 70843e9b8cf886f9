using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[Collection("EnginePlayer")]
public class UiFrameworkTests
{
	[Fact]
	public void TweenWaitsOutItsDelayThenScalesOverItsDuration()
	{
		EnginePlayer.FrameTime = 0.25f;
		GameObject go = new GameObject("tween", typeof(RectTransform));
		PTTweenScale tween = go.AddComponent<PTTweenScale>();
		tween.duration = 1f;
		tween.delay = 0.5f;

		tween.RestartWithDelay(true);
		EnginePlayer.RunFrames(2);
		Assert.Equal(1f, go.transform.localScale.x, 3);
		Assert.True(tween.IsTweening());

		// Half the duration after the delay: half way from 1 to 1.5.
		EnginePlayer.RunFrames(2);
		Assert.Equal(1.25f, go.transform.localScale.x, 3);

		EnginePlayer.RunFrames(3);
		Assert.Equal(1.5f, go.transform.localScale.x, 3);
		Assert.False(tween.IsTweening());
		Assert.False(tween.enabled);
		Object.DestroyImmediate(go);
	}

	[Fact]
	public void TweenWithACurveAppliesTheCurvesValueOfItsProgress()
	{
		EnginePlayer.FrameTime = 0.25f;
		GameObject go = new GameObject("curvedTween", typeof(RectTransform));
		PTTweenScale tween = go.AddComponent<PTTweenScale>();
		tween.duration = 1f;
		// Flat at 1 from half way: half the duration already shows the end scale.
		tween.curve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));

		tween.Play(true);
		EnginePlayer.RunFrames(2);
		Assert.Equal(1.5f, go.transform.localScale.x, 3);
		Assert.True(tween.IsTweening());
		Object.DestroyImmediate(go);
	}

	[Fact]
	public void TextBlockGivesThePlatformsStringOverTheSharedOneAndMarksMissingOnes()
	{
		const string xml =
			"<PTXmlResourceContainer>" +
			"<PTTextBlock ResourceName=\"TextBlock_UiTest\" Type=\"PTTextBlock\">" +
			"<TextList Platform=\"all\"><String ID=\"STR_A\">Shared</String><String ID=\"STR_B\">Only shared</String></TextList>" +
			"<TextList Platform=\"android\"><String ID=\"STR_A\">Android</String></TextList>" +
			"</PTTextBlock>" +
			"</PTXmlResourceContainer>";
		using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
		{
			reader.MoveToContent();
			new PTXmlResourceContainer().ReadXml(reader);
		}

		Assert.Equal("Android", PTText.Get("TextBlock_UiTest", "STR_A"));
		Assert.Equal("Only shared", PTText.Get("TextBlock_UiTest", "STR_B"));
		Assert.Equal("[MISSING!]", PTText.Get("TextBlock_UiTest", "STR_NONE"));

		PTText.UnregisterBlockAndUnload("TextBlock_UiTest");
		Assert.Equal("[MISSING!]", PTText.Get("TextBlock_UiTest", "STR_A"));
	}

	[Fact]
	public void DialogDefinitionRaisesTheEventGivenToItsButton()
	{
		GameObject go = new GameObject("dialogDef");
		PTUIDialogDefinition def = go.AddComponent<PTUIDialogDefinition>();
		int pressed = 0;
		UnityEvent onA = new UnityEvent();
		onA.AddListener(() => pressed++);
		def.SetOnButtonAEvent(onA);

		def.PressButtonA();
		def.PressButtonB();
		Assert.Equal(1, pressed);
		Object.DestroyImmediate(go);
	}
}
