using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for the clips held by a legacy Animation component.
/// </summary>
public static class AnimUtil
{
	/// <summary>
	/// The names of the animation's clips, in the component's order.
	/// </summary>
	public static string[] GetAnimNames(Animation anim)
	{
		List<string> names = new List<string>();
		foreach (AnimationState state in anim)
		{
			names.Add(state.name);
		}
		return names.ToArray();
	}

	/// <summary>
	/// The name of the clip at the index, or an empty string when there is no such clip.
	/// </summary>
	public static string GetAnimName(Animation anim, int iIndex)
	{
		string[] names = GetAnimNames(anim);
		if (iIndex < 0 || iIndex >= names.Length)
		{
			return string.Empty;
		}
		return names[iIndex];
	}
}
