using UnityEngine;

/// <summary>
/// A level's post effect set-up, loaded from PostFXConfigs/MultiPostFXConfig_(id): the effects
/// the level uses.
/// </summary>
public class PTMultiPostFXConfig : ScriptableObject
{
	public PTPostFX[] m_Effects = new PTPostFX[0];

	public bool Uses(PTPostFX eEffect)
	{
		for (int i = 0; i < m_Effects.Length; i++)
		{
			if (m_Effects[i] == eEffect)
			{
				return true;
			}
		}
		return false;
	}
}
