using UnityEngine;

/// <summary>
/// Time that runs on whatever the time scale is: pausing (timeScale 0) or slow motion doesn't slow
/// it, so UI animation and timing go on through them.
/// </summary>
public static class RealTime
{
	/// <summary>
	/// Seconds since start-up, unscaled.
	/// </summary>
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	/// <summary>
	/// Unscaled seconds the last frame took.
	/// </summary>
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
