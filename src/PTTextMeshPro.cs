using TMPro;
using UnityEngine;

/// <summary>
/// Our ProTour workhorse for text.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasRenderer))]
[DisallowMultipleComponent]
[ExecuteInEditMode]
[AddComponentMenu("UI/PTTextMeshPro Text", 12)]
public class PTTextMeshPro : TextMeshProUGUI
{
	#region public properties

	/// <summary>
	///     The PT style.
	/// </summary>
	public PTTextStyle textStyle
	{
		get { return m_textStyle; }
		set
		{
			if(m_textStyle != value)
			{
				m_textStyle = value;
				// Forced because changing this setting leaves the active def the same, so the
				// unforced check would skip it.
				ApplyStyle(true);
				havePropertiesChanged = true;
			}
		}
	}

	/// <summary>
	///     Whether or not the selected style should change the size of text.
	/// </summary>
	public bool useStyleScale
	{
		get { return m_useStyleSize; }
		set
		{
			if(m_useStyleSize != value)
			{
				m_useStyleSize = value;
				ApplyStyle(true);
				havePropertiesChanged = true;
			}
		}
	}

	/// <summary>
	///		If this value is >= 0 the color of the selected style is applied.  Otherwise
	///		the color applied here is uses.
	/// </summary>
	public int styleColorIndex
	{
		get { return m_styleColorIdx; }
		set
		{
			if(m_styleColorIdx != value)
			{
				m_styleColorIdx = value;
				ApplyStyle(true);
				havePropertiesChanged = true;
			}
		}
	}
	#endregion



	/// <summary>
	///	Applies the current style selection if the style has changed since
	///	it was last applied.  The force flag allows for applying style changes
	/// regardless of changes outside of this components control.
	///	This could be something as simple as modifying the same style def that is applied or the
	///	system has changed (font, style def, etc...)
	/// </summary>
	/// <param name="force">Set to true if regulated application is to be over-stepped.</param>
	public void ApplyStyle(bool force = false)
	{
		PTTextStyleDef styleDef = m_textStyle != null ? m_textStyle.GetActiveStyleDef() : null;
		// Casting to object compares references only, so editing the same def in place is not
		// picked up unless force is set.
		if(force || (object)styleDef != (object)m_currentStyleDef)
		{
			if(styleDef != null)
			{
				font = m_textStyle.GetActiveFont();

				if(font != null)
				{
					fontBaseMaterial = font.material;
					GetComponent<CanvasRenderer>().SetMaterial(font.material, null);
				}

				characterSpacing = styleDef.m_charSpacing;
				charWidthAdjForNumbers = styleDef.m_numberWidthAdjustment;

				// A size of zero means the style leaves the text size alone.
				if(styleDef.m_size != 0.0f && m_useStyleSize)
				{
					// With auto sizing on, the style size becomes the upper limit instead of a
					// fixed size.
					if(m_enableAutoSizing)
					{
						fontSizeMax = styleDef.m_size;
					}
					else
					{
						fontSize = styleDef.m_size;
					}
				}

				// A negative index keeps the colour set on this component.
				if(m_styleColorIdx >= 0)
				{
					color = m_textStyle.GetStyleColor(m_styleColorIdx);
				}

				havePropertiesChanged = true;
			}
			// Recorded even when null, so a later non-null def is applied.
			m_currentStyleDef = styleDef;
		}
	}

	/// <summary>
	/// Applies the style before the base component initializes. The base method must be called too.
	/// </summary>
	protected override void Awake()
	{
		ApplyStyle();
		base.Awake();
	}

	[SerializeField]
	protected PTTextStyle m_textStyle;
	private PTTextStyleDef m_currentStyleDef;

	[SerializeField]
	protected bool m_useStyleSize = true;
	[SerializeField]
	protected int m_styleColorIdx = -1;
}
