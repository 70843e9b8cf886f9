using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HudLevelTests
{
	[Fact]
	public void ObjectiveBarMapsHealthFromPassThresholdToFull()
	{
		// 400 of 1000 HP with a pass threshold of 250: the bar reads 0.2 of the way above the threshold.
		Assert.Equal(0.2f, MathUtil.ConvertRangeFloat(400f, 250f, 1000f, 0f, 1f), 4);
		Assert.Equal(0f, MathUtil.ConvertRangeFloat(100f, 100f, 100f, 0f, 1f), 4);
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
}
