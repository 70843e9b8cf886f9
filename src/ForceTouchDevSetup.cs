/*
 * Provides a developer screen that tunes the shared force-touch response curve with pairs of
 * increment and decrement buttons, and draws that curve as a line graph. Each button handler
 * nudges one curve parameter by a fixed step and clamps it. It then calls OnValueChanged, which
 * rewrites the labels, redraws the line and writes the curve back to ForceTouchProcessor. Awake
 * must run before Start, because Start's first redraw uses the canvas size that Awake caches.
 * Update moves a marker every frame to show the live raw force against its evaluated effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;


public class ForceTouchDevSetup : MonoBehaviour
{
	private const int c_numGraphPoints = 5;
	private const float c_deadzoneResolution = 0.1f;
	private const float c_curvePointResolution = 0.02f;
	private const float c_maxForceResolution = 0.1f;
	private const string c_deadzoneLabelFormat = "Deadzone Force: \n {0:0.00}";
	private const string c_lowCurveLabelFormat = "Low Curve Point: \n {0:0.00}";
	private const string c_highCurveLabelFormat = "High Curve Point: \n {0:0.00}";
	private const string c_maxForceLabelFormat = "Cannon Force: \n {0:0.00}";
	/// <summary>
	/// Upper bound for the deadzone force; its lower bound is zero.
	/// </summary>
	private const float c_maxDeadzone = 4f;

	[SerializeField] private Button m_maxForceDecrementBtn;
	[SerializeField] private Button m_maxForceIncrementBtn;
	[SerializeField] private PTTextMeshPro m_maxForceLabel;

	[SerializeField] private Button m_deadzoneDecrementBtn;
	[SerializeField] private Button m_deadzoneIncrementBtn;
	[SerializeField] private PTTextMeshPro m_deadzoneLabel;

	[SerializeField] private Button m_lowCurveDecrementBtn;
	[SerializeField] private Button m_lowCurveIncrementBtn;
	[SerializeField] private PTTextMeshPro m_lowCurveLabel;

	[SerializeField] private Button m_highCurveDecrementBtn;
	[SerializeField] private Button m_highCurveIncrementBtn;
	[SerializeField] private PTTextMeshPro m_highCurveLabel;

	[SerializeField] private RectTransform m_graphCanvas;
	[SerializeField] private LineRenderer m_graphLine;
	[SerializeField] private RectTransform m_graphPoint;

	/// <summary>
	/// Static, so the curve read in Start is shared by every instance of this screen. Every change
	/// is pushed back through OnValueChanged.
	/// </summary>
	private static ForceTouchCurve m_devCurve;
	/// <summary>
	/// Placeholder sizes that Awake replaces with the canvas's sizeDelta; all graph x and y
	/// positions are scaled from these two values.
	/// </summary>
	private float m_graphWidth = 100;
	private float m_graphHeight = 100;

	private void Awake()
	{
		m_maxForceDecrementBtn.onClick.AddListener(DecrementMaxForce);
		m_maxForceIncrementBtn.onClick.AddListener(IncrementMaxForce);

		m_deadzoneDecrementBtn.onClick.AddListener(DecrementDeadzone);
		m_deadzoneIncrementBtn.onClick.AddListener(IncrementDeadzone);

		m_lowCurveDecrementBtn.onClick.AddListener(DecrementLowCurve);
		m_lowCurveIncrementBtn.onClick.AddListener(IncrementLowCurve);

		m_highCurveDecrementBtn.onClick.AddListener(DecrementLHighCurve);
		m_highCurveIncrementBtn.onClick.AddListener(IncrementHighCurve);

		m_graphWidth = m_graphCanvas.sizeDelta.x;
		m_graphHeight = m_graphCanvas.sizeDelta.y;

		// Six vertices, indexes 0 to 5, which RefreshGraph fills one by one, so this count must
		// stay in step with the SetPosition calls there.
		m_graphLine.SetVertexCount(c_numGraphPoints + 1);
	}

	private void OnDestroy()
	{
		m_maxForceDecrementBtn.onClick.RemoveListener(DecrementMaxForce);
		m_maxForceIncrementBtn.onClick.RemoveListener(IncrementMaxForce);

		m_deadzoneDecrementBtn.onClick.RemoveListener(DecrementDeadzone);
		m_deadzoneIncrementBtn.onClick.RemoveListener(IncrementDeadzone);

		m_lowCurveDecrementBtn.onClick.RemoveListener(DecrementLowCurve);
		m_lowCurveIncrementBtn.onClick.RemoveListener(IncrementLowCurve);

		m_highCurveDecrementBtn.onClick.RemoveListener(DecrementLHighCurve);
		m_highCurveIncrementBtn.onClick.RemoveListener(IncrementHighCurve);
	}

	private void Start()
	{
		// Reads the curve after Awake has cached the graph size, then draws the labels and the
		// graph once and writes the curve back unchanged.
		m_devCurve = ForceTouchProcessor.ForceCurve;

		OnValueChanged();
	}

	private void Update()
	{
		//Refreshing graph point position every update for debugging purposes. ForceTouchDevSetup should not be included in a public build anyway.
		DrawForcePointOnGraph();
	}


	private void IncrementMaxForce()
	{
		ChangeMaxForce(c_maxForceResolution);
	}

	private void DecrementMaxForce()
	{
		ChangeMaxForce(-c_maxForceResolution);
	}

	private void ChangeMaxForce(float delta)
	{
		m_devCurve.MaxForce += delta;
		// Clamps to 0.5..6.66, then snaps to the 0.1 grid unless the value sits on the top bound,
		// since rounding 6.66 would give 6.7 and leave the range. For example, 6.6 + 0.1 = 6.7
		// clamps to 6.66 and is kept, while 0.5 - 0.1 = 0.4 clamps to 0.5 and rounds to 0.5.
		m_devCurve.MaxForce = Mathf.Clamp(m_devCurve.MaxForce, 0.5f, 6.66f);
		if (m_devCurve.MaxForce != 6.66f)
		{
			//round value to nearest c_maxForceResolution.
			m_devCurve.MaxForce = (Mathf.Round(m_devCurve.MaxForce / c_maxForceResolution) * c_maxForceResolution);
		}
		OnValueChanged();
	}


	private void IncrementDeadzone()
	{
		ChangeDeadzone(c_deadzoneResolution);
	}

	private void DecrementDeadzone()
	{
		ChangeDeadzone(-c_deadzoneResolution);
	}

	private void ChangeDeadzone(float delta)
	{
		m_devCurve.DeadzoneForce += delta;
		// Clamped to 0..4 and, unlike max force, not snapped to a grid; the label shows two
		// decimals.
		m_devCurve.DeadzoneForce = Mathf.Clamp(m_devCurve.DeadzoneForce, 0, c_maxDeadzone);
		OnValueChanged();
	}


	private void IncrementLowCurve()
	{
		ChangeLowCurve(c_curvePointResolution);
	}

	private void DecrementLowCurve()
	{
		ChangeLowCurve(-c_curvePointResolution);
	}

	private void ChangeLowCurve(float delta)
	{
		m_devCurve.LowCurveXFraction += delta;
		// Keeps the low point at least 0.05 below the high point, so with the high point at 0.6
		// the low point cannot pass 0.55.
		m_devCurve.LowCurveXFraction = Mathf.Clamp(m_devCurve.LowCurveXFraction, 0, m_devCurve.HighCurveXFraction - 0.05f);
		OnValueChanged();
	}

	private void IncrementHighCurve()
	{
		ChangeHighCurve(c_curvePointResolution);
	}

	private void DecrementLHighCurve()
	{
		ChangeHighCurve(-c_curvePointResolution);
	}

	private void ChangeHighCurve(float delta)
	{
		m_devCurve.HighCurveXFraction += delta;
		// Mirrors the low-point rule: the high point stays between low + 0.05 and 1, so with the
		// low point at 0.3 it cannot drop below 0.35.
		m_devCurve.HighCurveXFraction = Mathf.Clamp(m_devCurve.HighCurveXFraction, m_devCurve.LowCurveXFraction + 0.05f, 1f);
		OnValueChanged();
	}

	private void OnValueChanged()
	{
		RefreshLabels();
		RefreshGraph();
		// Writes the edited curve back after every change, so the processor uses the new values at
		// once.
		ForceTouchProcessor.ForceCurve = m_devCurve;
	}


	private void RefreshLabels()
	{
		m_deadzoneLabel.text = string.Format(c_deadzoneLabelFormat, m_devCurve.DeadzoneForce);
		m_maxForceLabel.text = string.Format(c_maxForceLabelFormat, m_devCurve.MaxForce);
		m_lowCurveLabel.text = string.Format(c_lowCurveLabelFormat, m_devCurve.LowCurveXFraction);
		m_highCurveLabel.text = string.Format(c_highCurveLabelFormat, m_devCurve.HighCurveXFraction);
	}

	private void RefreshGraph()
	{
		//curve values
		float deadzone = (m_devCurve.DeadzoneForce / m_devCurve.MaxForce);
		// Both curve points are fractions of the span past the deadzone, remapped onto the whole
		// force range. For example, deadzone 1 and max force 4 give 0.25, and a low fraction of
		// 0.2 becomes 0.25 + 0.75 * 0.2 = 0.4.
		float lowCurveFractionConverted = (deadzone + ((1 - deadzone) * m_devCurve.LowCurveXFraction));
		float highCurveFractionConverted = (deadzone + ((1 - deadzone) * m_devCurve.HighCurveXFraction));

		//graph size
		float graphWidthFraction = 6.66f / m_devCurve.MaxForce;
		// The canvas spans forces 0 to 6.66, so the curve up to max force takes a matching share
		// of the width; a max force of 3.33 gives half the canvas.
		float graphWidth = m_graphWidth / graphWidthFraction;
		float graphHeight = m_graphHeight;

		// Output is 0 through the deadzone, 0.1 of full height at the low point, 0.9 at the high
		// point and full height at max force.
		m_graphLine.SetPosition(0, new Vector3(0, 0, 0));																// 0, 0									START
		m_graphLine.SetPosition(1, new Vector3(deadzone * graphWidth, 0, 0));											// deadzone, 0							DEADZONE
		m_graphLine.SetPosition(2, new Vector3(lowCurveFractionConverted * graphWidth, graphHeight * 0.1f, 0));					// lowPoint.x, lowPoint.y				START-LINEAR-INTERPOLATION
		m_graphLine.SetPosition(3, new Vector3(highCurveFractionConverted * graphWidth, graphHeight * 0.9f, 0));				// highPoint.x, highPoint.y				END-LINEAR-INTERPOLATION
		m_graphLine.SetPosition(4, new Vector3(1 * graphWidth, graphHeight * 1f, 0));	// 1 * xGridSize, 1 * yGridSize			MAX_FORCE
		// A flat segment from max force to just past the canvas's right edge, showing full output
		// for any force above max force.
		m_graphLine.SetPosition(5, new Vector3(m_graphWidth + 0.1f, graphHeight, 0));	// full graph width + 0.1, full graph height	OVER-MAX-FORCE-DISCONTINUITY
	}

	private void DrawForcePointOnGraph()
	{
		// On x it uses the same 0..6.66 force scale as RefreshGraph, and on y it uses the
		// evaluated effect as a fraction of full height.
		m_graphPoint.anchoredPosition = new Vector2(m_graphWidth * (ForceTouchProcessor.DEBUG_GetRawForce / 6.66f), m_graphHeight * ForceTouchProcessor.DEBUG_GetEvaluatedEffect);
	}
}
