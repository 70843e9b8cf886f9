/*
 * Completes when the normalised force-touch pressure either goes above m_highZoomFraction in any
 * frame, or stays at or above m_lowZoomFraction for m_lowZoomHoldDuration seconds of RealTime. On
 * success it records that the zoom tutorial was seen, under the pencil setting or the 3D Touch
 * setting depending on which input is in use.
 */
using UnityEngine;

public class ZoomTutorial_WaitForZoom : PTTutorialStage
{
	[SerializeField] private float m_highZoomFraction = 0.7f;
	[SerializeField] private float m_lowZoomFraction = 0.3f;
	[SerializeField] private float m_lowZoomHoldDuration = 1f;

	/// <summary>
	/// float.MaxValue means no hold is in progress. It is set again on release so the hold-duration
	/// comparison cannot pass until a new press begins.
	/// </summary>
	private float m_lowZoomStartTime = float.MaxValue;
	private bool m_lowZoomHeld = false;

	#region PTTutorialStage implementation
	public override void OnEnter()
	{
		base.OnEnter();
	}

	public override bool Process(float fTimeStep)
	{
		ProcessLowZoomTimer();

		if(ForceTouchProcessor.GetNormForce > m_highZoomFraction)
		{
			OnSucceeded();
		}
		else if(m_lowZoomHeld && RealTime.time >= m_lowZoomStartTime + m_lowZoomHoldDuration)
		{
			OnSucceeded();
		}
		
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}
	#endregion

	protected override void OnSucceeded()
	{
		if(ForceTouchProcessor.IsPencilInUse)
		{
			GameData.GetInstance().GetSettings().SeenTutorial_Zoom_Pencil = true;
		}
		else
		{
			GameData.GetInstance().GetSettings().SeenTutorial_Zoom_3DTouch = true;
		}
		base.OnSucceeded();
	}

	private bool ProcessLowZoomTimer()
	{
		// is zoom pressed
		bool isPressed = ForceTouchProcessor.GetNormForce >= m_lowZoomFraction;

		// if new press, record time
		if(isPressed)
		{
			if(!m_lowZoomHeld)
			{
				m_lowZoomHeld = true;
				m_lowZoomStartTime = RealTime.time;
			}
		}
		// if pressure released, reset
		else if(m_lowZoomHeld)
		{
			m_lowZoomHeld = false;
			m_lowZoomStartTime = float.MaxValue;
		}

		return isPressed;
	}
}
