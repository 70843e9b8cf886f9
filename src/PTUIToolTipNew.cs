/*
 * Gives a button a tooltip. In Start it instantiates a PTUIToolTipLayout prefab as a child,
 * loading a default from Resources when none is assigned, and passes the inspector settings to it
 * through SetupVisuals, which subclasses override to supply text. Enable and Disable forward to
 * the created tooltip and do nothing before Start has created it.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
public abstract class PTUIToolTipNew : MonoBehaviour
{
	private const string c_defaultPrefabPath = "Prefabs/UIComponents/StandardTooltip";

	[SerializeField] private PTUIToolTipLayout m_prefabOrNone;
	[SerializeField] private PTUIToolTipLayout.ExpansionTypes m_expansion;
	[SerializeField] private PTUIToolTipLayout.AnchorTypes m_anchor;
	[SerializeField] private Vector2 m_positionOffset;
	[SerializeField] private float m_textWidth = -1f;

	[Range(0f, 1f)] 
	[SerializeField] private float m_slide = 0.5f;

	[SerializeField] private bool m_sortUsingCanvas = true;

	private Button m_triggerButton;
	protected PTUIToolTipLayout m_createdTooltip;

	protected virtual void Start()
	{
		if(m_prefabOrNone == null)
		{
			m_prefabOrNone = Resources.Load<PTUIToolTipLayout>(c_defaultPrefabPath);
		}

		m_triggerButton = GetComponent<Button>();

		// Create a tooltip
		m_createdTooltip = Instantiate(m_prefabOrNone) as PTUIToolTipLayout;
		var myTransform = m_createdTooltip.transform;
		myTransform.SetParent(transform, false);
		myTransform.localPosition = Vector3.zero;

		// The tooltip gets its own canvas with overridden sorting order 20, so it is sorted apart
		// from the canvas it sits under.
		if(m_sortUsingCanvas)
		{
			var selfCanvas = m_createdTooltip.GetComponent<Canvas>();
			if(selfCanvas == null)
			{
				selfCanvas = m_createdTooltip.gameObject.AddComponent<Canvas>();
			}

			if(selfCanvas != null)
			{
				selfCanvas.overrideSorting = true;
				selfCanvas.sortingOrder = 20;
			}

			if(!selfCanvas.isRootCanvas)
			{
				Canvas parentCanvas = null;
				Transform currentAncestor = transform;
				// Walks up from this object, through at most 101 levels, to the first Canvas and
				// copies that canvas's layer onto the tooltip.
				for(int i = 0; i <= 100; i++)
				{
					parentCanvas = currentAncestor.GetComponent<Canvas>();
					if(parentCanvas != null)
					{
						break;
					}

					currentAncestor = currentAncestor.parent;
				}

				if(parentCanvas != null)
				{
					selfCanvas.gameObject.layer = parentCanvas.gameObject.layer;
				}
			}
		}
		
		// Setup visuals in here
		SetupVisuals();
	}

	public virtual void Enable()
	{
		if(m_createdTooltip != null)
		{
			m_createdTooltip.Enable();
		}
	}

	public virtual void Disable()
	{
		if(m_createdTooltip != null)
		{
			m_createdTooltip.Disable();
		}
	}
	
	protected virtual void SetupVisuals()
	{
		// Initialise also subscribes the tooltip's Show to the trigger button.
		m_createdTooltip.Initialise(m_expansion, m_anchor, m_slide, m_positionOffset, m_triggerButton, m_textWidth);
	}
}
