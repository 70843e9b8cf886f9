// Stand-in for GameSparks (the game's server SDK): GameSparksSettings, the keys and server choice, kept as set.
using UnityEngine;

public class GameSparksSettings : ScriptableObject
{
	public static string ApiKey { get; set; }

	public static string ApiSecret { get; set; }

	/// <summary>Whether the preview server is used rather than the live one.</summary>
	public static bool PreviewBuild { get; set; }
}
