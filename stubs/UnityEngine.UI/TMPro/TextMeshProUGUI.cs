// Stand-in for TextMeshPro's TextMeshProUGUI: a UI text. It keeps what is set (text, font, size, spacing, colour) and
// draws nothing; its layout (lines, bounds, extents) is a plain estimate: each character half the font size wide, each
// line the font size high, words wrapped to the rect's width, centred on the rect.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Setters that change a layout input set havePropertiesChanged, which also marks the vertices
	/// dirty; textInfo and bounds rerun the estimate only while it is set, and ForceMeshUpdate
	/// always does. At font size 20 with no spacing, a character is 10 wide, so in a 100-wide rect
	/// "aaaa bbbb cccc" runs 40, then 90, wraps at 140, and gives 2 lines, width 90, height 40.
	/// </summary>
	public class TextMeshProUGUI : MaskableGraphic
	{
		private static readonly Regex s_TagPattern = new Regex("<[^>]*>");

		[SerializeField] private string m_text = string.Empty;
		[SerializeField] private TextMeshProFont m_fontAsset;
		[SerializeField] private Material m_baseMaterial;
		[SerializeField] private float m_fontSize = 36f;
		[SerializeField] private float m_fontSizeMax = 72f;
		[SerializeField] private float m_characterSpacing;
		[SerializeField] private float m_charWidthAdjForNumbers;
		[SerializeField] private int m_maxVisibleCharacters = 99999;
		[SerializeField] protected bool m_enableAutoSizing;

		private bool m_havePropertiesChanged = true;
		private float m_indentWidth;
		private float m_indentHeight;
		private readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();
		private Bounds m_bounds;

		public Extents m_meshExtents;

		protected TextMeshProUGUI()
		{
		}

		public string text
		{
			get { return m_text; }
			set
			{
				string newText = value ?? string.Empty;
				if (m_text == newText)
				{
					return;
				}
				m_text = newText;
				havePropertiesChanged = true;
			}
		}

		public TextMeshProFont font
		{
			get { return m_fontAsset; }
			set
			{
				if (m_fontAsset == value)
				{
					return;
				}
				m_fontAsset = value;
				havePropertiesChanged = true;
			}
		}

		public Material fontBaseMaterial
		{
			get { return m_baseMaterial; }
			set
			{
				m_baseMaterial = value;
				SetMaterialDirty();
			}
		}

		public float fontSize
		{
			get { return m_fontSize; }
			set
			{
				if (m_fontSize == value)
				{
					return;
				}
				m_fontSize = value;
				havePropertiesChanged = true;
			}
		}

		public float fontSizeMax
		{
			get { return m_fontSizeMax; }
			set
			{
				m_fontSizeMax = value;
				havePropertiesChanged = true;
			}
		}

		public float characterSpacing
		{
			get { return m_characterSpacing; }
			set
			{
				m_characterSpacing = value;
				havePropertiesChanged = true;
			}
		}

		public float charWidthAdjForNumbers
		{
			get { return m_charWidthAdjForNumbers; }
			set
			{
				m_charWidthAdjForNumbers = value;
				havePropertiesChanged = true;
			}
		}

		public int maxVisibleCharacters
		{
			get { return m_maxVisibleCharacters; }
			set
			{
				m_maxVisibleCharacters = value;
				havePropertiesChanged = true;
			}
		}

		public bool havePropertiesChanged
		{
			get { return m_havePropertiesChanged; }
			set
			{
				m_havePropertiesChanged = value;
				if (value)
				{
					SetVerticesDirty();
				}
			}
		}

		public TMP_TextInfo textInfo
		{
			get
			{
				UpdateLayoutIfChanged();
				return m_textInfo;
			}
		}

		public Bounds bounds
		{
			get
			{
				UpdateLayoutIfChanged();
				return m_bounds;
			}
		}

		// Lines that start above the given height are shortened by the given width (room for a picture at the top left).
		public void SetIndentUntil(float width, float height)
		{
			if (m_indentWidth == width && m_indentHeight == height)
			{
				return;
			}
			m_indentWidth = width;
			m_indentHeight = height;
			havePropertiesChanged = true;
		}

		public void ForceMeshUpdate()
		{
			UpdateLayout();
		}

		protected override void Awake()
		{
			base.Awake();
			havePropertiesChanged = true;
		}

		private void UpdateLayoutIfChanged()
		{
			if (m_havePropertiesChanged)
			{
				UpdateLayout();
			}
		}

		private void UpdateLayout()
		{
			m_havePropertiesChanged = false;

			string plain = s_TagPattern.Replace(m_text, string.Empty);
			// Unlike TextMeshPro, where enabled auto-sizing fits the size up to fontSizeMax, this
			// estimate always uses fontSize.
			float charWidth = m_fontSize * 0.5f + m_characterSpacing;
			float lineHeight = m_fontSize;
			float wrapWidth = 0f;
			if (rectTransform != null)
			{
				wrapWidth = rectTransform.rect.width;
			}

			int lineCount = 0;
			float widest = 0f;
			string[] paragraphs = plain.Length == 0 ? new string[0] : plain.Split('\n');
			for (int p = 0; p < paragraphs.Length; p++)
			{
				string[] words = paragraphs[p].Split(' ');
				float lineWidth = 0f;
				bool lineStarted = false;
				for (int w = 0; w < words.Length; w++)
				{
					float wordWidth = words[w].Length * charWidth;
					float available = wrapWidth;
					if (lineCount * lineHeight < m_indentHeight)
					{
						available -= m_indentWidth;
					}
					float withWord = lineStarted ? lineWidth + charWidth + wordWidth : wordWidth;
					if (lineStarted && wrapWidth > 0f && withWord > available)
					{
						widest = System.Math.Max(widest, lineWidth);
						lineCount++;
						lineWidth = wordWidth;
					}
					else
					{
						lineWidth = withWord;
					}
					lineStarted = true;
				}
				widest = System.Math.Max(widest, lineWidth);
				lineCount++;
			}

			m_textInfo.lineCount = lineCount;

			float height = lineCount * lineHeight;
			m_meshExtents = new Extents(new Vector2(-widest * 0.5f, -height * 0.5f), new Vector2(widest * 0.5f, height * 0.5f));
			m_bounds = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(widest, height, 0f));
		}
	}
}
