using UnityEngine;

/// <summary>
/// A level action sequencer that plays a cutscene. While any cutscene is processing, IsActive is
/// true, so the HUD counts the view as cinematic. When a cutscene finishes, the score multiplier
/// is frozen for the time the scoring params give.
/// </summary>
public class CutsceneSequencer : LevelActionSequencer
{
	private static int s_iActiveCount = 0;

	private bool m_bCounted = false;

	public static bool IsActive
	{
		get { return s_iActiveCount > 0; }
	}

	public override void Begin()
	{
		base.Begin();
		RefreshActive();
	}

	public override void Update()
	{
		bool bWasProcessing = IsProcessing;

		base.Update();
		RefreshActive();

		if (bWasProcessing && IsFinished)
		{
			ScoreData.GetInstance().FreezeMultiplierForCutscene();
		}
	}

	/// <summary>
	/// A disabled or destroyed sequencer no longer runs, so it stops counting as active; Update
	/// counts it again if it is enabled while still processing.
	/// </summary>
	private void OnDisable()
	{
		Uncount();
	}

	private void OnDestroy()
	{
		Uncount();
	}

	private void RefreshActive()
	{
		if (IsProcessing && !m_bCounted)
		{
			m_bCounted = true;
			s_iActiveCount++;
		}
		else if (!IsProcessing)
		{
			Uncount();
		}
	}

	private void Uncount()
	{
		if (m_bCounted)
		{
			m_bCounted = false;
			s_iActiveCount--;
		}
	}
}
