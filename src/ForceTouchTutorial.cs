using UnityEngine;

public class ForceTouchTutorial : FB_BaseTutorial
{
	[SerializeField] bool m_skipIfPressureDetectionInactive;
	[SerializeField] bool m_skipIfPencilNotAvailable;
	[SerializeField] bool m_abortIfPressureControlsUnavailable;

	bool m_3DTouchWasEnabledLastFrame;
	bool m_stylusInUseLastFrame;

	public override void Show()
	{
		/* Complete this part of the tutorial immediately if:
		 * 	1. This part of tutorial is disabled when 3D Touch is unavailable, or:
		 * 	2. 	This part of tutorial is disabled when pencil is not available.
		 */
		bool complete = false;
		// A skipped tutorial completes without calling base.Show, so no start event is recorded
		// but the completion event still is.
		complete |= m_skipIfPressureDetectionInactive && !ForceTouchProcessor.ForceTouchActive;
		complete |= m_skipIfPencilNotAvailable && !ForceTouchProcessor.IsPencilAvailable;
		if(complete)
		{
			OnCompleted();
			return;
		}
		m_3DTouchWasEnabledLastFrame = ForceTouchProcessor.ForceTouchActive;
		m_stylusInUseLastFrame = ForceTouchProcessor.IsPencilInUse;
		base.Show();
	}

	public override void Process(float fTimestep)
	{
		// The m_abortFlowActive check stops OnAbort from being called again on every frame once
		// the abort has begun.
		if(!m_abortFlowActive && m_abortIfPressureControlsUnavailable && !ForceTouchProcessor.ForceTouchAvailable)
		{
			OnAbort();
		}
		m_stylusInUseLastFrame = ForceTouchProcessor.IsPencilInUse;
		m_3DTouchWasEnabledLastFrame = ForceTouchProcessor.ForceTouchActive;
		base.Process(fTimestep);
	}
}
