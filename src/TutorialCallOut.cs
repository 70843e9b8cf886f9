/*
 * Points an arrow at a button, found by name, for an intervention popup. Only one callout is
 * current at a time. An intervention that asks to wait is held in a single queued slot, where a
 * newer one replaces an older one, and Close opens it. The arrow is recomputed only when needed:
 * while the arrow is parented to the target, its offset is set from the button rect's centre, and
 * then it is moved back under this object, keeping its world position.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialCallOut : MonoBehaviour
{
	private string m_targetButtonName			= string.Empty; // The name of the button at the time the callout was created
	private Vector3?                m_cachedTargetPosition = null; // The position of the button at the time the callout was created

	private GameObject              m_targetObject		    = null; // The object the button is taken from
	private Button		            m_button				= null;
	private InterventionPopup		m_intervention			= null;


	[SerializeField]private InterventionArrow	m_arrow = null;
	[SerializeField]private float				m_defaultOffset;

	public static string CurrentlyDisplayedCalloutID
	{
		// Returns the empty string when no callout is current.
		get	{ return ( !s_current ) ? string.Empty : s_current.m_intervention.CustomScene.Name; }
	}

	
	private static InterventionPopup			s_nextIntervention	= null;
	private static TutorialCallOut 				s_current			= null;

	void Awake()
	{
		// Registers the shared instance and hides the callout until Open shows it.
		s_instance = this;
		gameObject.SetActive(false);
	}

	private static TutorialCallOut				s_instance;
	public static TutorialCallOut GetInstance()	{ return s_instance; }

	public void Open(InterventionPopup intervention)
	{
		if (s_current != null && intervention.WaitForCurrentToClose)
		{
			s_nextIntervention = intervention;
			return;
		}

		// The Close listener on the previous button is removed first, so an older button no longer
		// closes the new callout.
		if (m_button != null)
		{
			m_button.onClick.RemoveListener(Close);
		}
		m_intervention				= intervention;
		GameObject old				= m_targetObject;
		m_targetObject				= GameObject.Find(intervention.ButtonName);
		// If no object has this name, nothing is shown and s_current stays unchanged.
		// m_intervention has still been replaced, though.
		if(m_targetObject)
		{
			if(m_targetObject != old)
			{
				// The cache is kept when the target is the same object, so the arrow is only
				// recomputed if the target moved or its wanted visibility changed.
				m_cachedTargetPosition	= null;
			}

			m_button              	= m_targetObject.GetComponent<Button>();
            if (!m_button)
            {
                m_button = m_targetObject.GetComponentInChildren<Button>();
            }

			if(m_button != null)
			{
				// Save the existing name of the button
				m_targetButtonName		= m_button.name;

				// Close the callout if the button's clicked. We don't need to do this for draggables
				if ( !intervention.DragAndDrop )
				{
					m_button.onClick.AddListener(Close);
				}

				s_current = this;
				gameObject.SetActive(true);
				UpdateArrowPosition(intervention.ArrowAngle, intervention.ArrowDistanceOffset);
			}
		}
	}

	void Update()
	{
		UpdateArrowPosition(m_intervention.ArrowAngle, m_intervention.ArrowDistanceOffset);
	}

	private void UpdateArrowPosition(float arrowAngle, float arrowDistanceOffset)
	{
        // If the button has been destroyed....
		if (!m_targetObject)
        {
            Close();
            return;
		}

         // If the button's renamed or disabled... don't show the arrow
        bool bIsButtonSameAsBeforeCallout		= ( !string.Equals(m_button.name, m_targetButtonName) ) ? false : true;
        // The arrow should be visible only if the button still has the name it had when Open ran
        // and the target is active in the hierarchy.
        bool bEnableArrow						= bIsButtonSameAsBeforeCallout && m_targetObject.activeInHierarchy;
		// Recompute on the first pass, when the target has moved, or when the arrow's current
		// visibility differs from the wanted one.
		if(	!m_cachedTargetPosition.HasValue || 
					(m_cachedTargetPosition.Value != m_targetObject.transform.position		|| 
					m_arrow.gameObject.activeInHierarchy != bEnableArrow)					)
		{
			// Passing false keeps the arrow's local values, so its offset is measured in the
			// target's space. Passing true on the way back keeps the resulting world position.
			m_arrow.transform.SetParent(m_targetObject.transform, false);

			RectTransform buttonRect		= m_button.GetComponent<RectTransform>();
			Vector2 offset					= new Vector2(	(buttonRect.rect.min.x + buttonRect.rect.max.x) * 0.5f,
															(buttonRect.rect.min.y + buttonRect.rect.max.y) * 0.5f	);
			m_arrow.SetRotationAndOffset(offset, arrowAngle, m_defaultOffset + arrowDistanceOffset);

			m_arrow.transform.SetParent(gameObject.transform, true);
			m_arrow.transform.localScale	= Vector3.one;

			m_arrow.gameObject.SetActive(bEnableArrow);

			m_cachedTargetPosition			= m_targetObject.transform.position;
		}
	}

	/// <summary>
	/// The button is looked up again in the same order Open used, so the same instance gets its
	/// listener removed. s_current is cleared before the queued intervention opens, so that
	/// intervention is not queued again.
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);

		if ( m_targetObject != null )
		{
			m_button						= m_targetObject.GetComponent<Button>();
			if (!m_button)
			{
				m_button					= m_targetObject.GetComponentInChildren<Button>();
			}
			if(m_button != null)
			{
				if ( !m_intervention.DragAndDrop )
				{
					m_button.onClick.RemoveListener(Close);
				}

				m_button					= null;
			}
		}

		s_current							= null;
		if(s_nextIntervention != null)
		{
			Open(s_nextIntervention);
			s_nextIntervention				= null;
		}
	}

	public static void CloseCurrent()
	{
		if ( s_current != null )
		{
			s_current.Close();
		}
	}
}
