/*
 * Slides a notification down into place and back up again. It sets the anchored position in each
 * LateUpdate from the timer and duration that the base class keeps. UINotificationSimple adds
 * title and message text.
 */
using UnityEngine;

public class UINotification : PTUINotification
{
	private const float k_animDuration = 0.35f;
	private const float k_scrollYOffset = 300f;

	private RectTransform m_rectTransform;
	private Vector3 m_anchoredPos;

	private void Awake()
	{
	}

	public void LateUpdate()
	{
		if (m_rectTransform == null)
		{
			m_rectTransform = GetComponent<RectTransform>();
			m_anchoredPos = m_rectTransform.anchoredPosition;
		}

		if (m_rectTransform != null)
		{
			float t = 1f;

			if (m_timer < k_animDuration)
			{
				t = m_timer / k_animDuration;
			}

			if (m_timer > m_duration - k_animDuration)
			{
				t = (m_duration - m_timer) / k_animDuration;
			}

			Vector3 v = m_anchoredPos;

			// t ramps from 0 to 1 over the first 0.35 s and back to 0 over the last 0.35 s. At t 0
			// the panel sits 300 units above its resting position, which is captured on the first
			// frame, and at t 1 it sits at rest.
			v.y += (1f - PTMath.EaseIn(t)) * k_scrollYOffset;

			m_rectTransform.anchoredPosition = v;
		}
	}
}

public class UINotificationSimple : UINotification
{
	[SerializeField]
	PTTextMeshPro m_titleText;

	[SerializeField]
	PTTextMeshPro m_messageText;

	public void SetTitle(string title)
	{
		m_titleText.text = title;
	}

	public void SetMessage(string message)
	{
		m_messageText.text = message;
	}

	public void SetUp(string title, string message)
	{
		m_titleText.text = title;
		m_messageText.text = message;
	}
}
