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
}
