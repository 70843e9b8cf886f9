/*
 * Draws a safe-zone overlay from the serialized Borders percentages: four lines around an inner
 * rectangle and four translucent blocks over the margins outside it. Awake disables the object
 * when GameData's ShowGameplaySafezone is false. OnEnable builds the elements once through
 * Initialise, which generates, styles and then positions them. Update re-applies style and layout
 * while RefreshVisuals is ticked and, when zoom following is on, matches the container's pivot and
 * scale to the camera manager's zoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDDevBorders : MonoBehaviour
{
	[System.Serializable]
	public class Borders
	{
		/// <summary>
		/// The enum order is the index into the line and fill arrays: 0 left, 1 right, 2 top, 3
		/// bottom. Its names also form the created objects' names.
		/// </summary>
		public enum Types
		{
			Left,
			Right,
			Top,
			Bottom
		}

		/// <summary>
		/// While ticked, Update reapplies alpha and layout every frame, so inspector edits show
		/// live.
		/// </summary>
		public bool		RefreshVisuals	= false;
		/// <summary>
		/// Each percent is measured inward from its own edge of the container; LeftPercent 10 puts
		/// the left line at anchor x 0.1.
		/// </summary>
		public float	LeftPercent		= 10.0f;
		public float	RightPercent	= 05.0f;
		public float	TopPercent		= 02.0f;
		public float	BottomPercent	= 10.0f;
		/// <summary>
		/// Applied through sizeDelta, so it is in container units rather than a percent.
		/// </summary>
		public float	LineWidth		= 05.0f;
		public float	LineAlpha		= 1f;
		public float	FillAlpha		= 0.5f;
	}

	// Constants
	private const string LINE_OBJ_NAME_FORMAT		= "Line_";
	private const string BLOCK_OBJ_NAME_FORMAT		= "Block_";

	[SerializeField]
	private GameObject				m_container;
	[SerializeField]
	private Borders					m_borders;

	private bool					m_initialised;
	// Lines
	private CanvasGroup				m_lineGroup;
	/// <summary>
	/// Four entries, indexed by Borders.Types.
	/// </summary>
	private Image[]					m_lineImages		= new Image[4];		// The transform is the actual line
	private RectTransform[]			m_lineRects			= new RectTransform[4];
	// Fills
	private CanvasGroup				m_fillGroup;
	private Image[]					m_fillImages		= new Image[4];		// The transform is the actual block
	private RectTransform[]			m_fillRects			= new RectTransform[4];
	// Container
	private RectTransform			m_containerTrans;

	[SerializeField]
	private bool m_zoomWithCamera = true;
	private CameraManager			m_camManager;

	private void Awake()
	{
		// Hide the borders if the developer toggle has been set to false
		if (!GameData.GetInstance().ShowGameplaySafezone)
		{
			gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		// Elements are generated only once, so re-enabling does not create duplicate sets.
		if (!m_initialised)
		{
			Initialise();
		}
	}

	private void Update()
	{
		if (!m_initialised)
			return;

		if (m_borders.RefreshVisuals)
		{
			SetupUIVisuals();
			PositionUIElements();
		}

		if (m_zoomWithCamera)
		{
			// If no camera manager was found yet, it is fetched now and zoom is applied from the
			// next frame.
			if (m_camManager == null)
			{
				m_camManager = CameraManager.GetInstance();
				return;
			}

			// Positioning the pivot to the zoom position
			m_containerTrans.pivot		= m_camManager.GetCurrentZoomPosition();
			// Scale the items
			m_containerTrans.localScale	= Vector3.one * m_camManager.GetCurrentZoom();
		}
	}

	private void Initialise()
	{
		// Reference the camera manager
		m_camManager = CameraManager.GetInstance();

		// Reference components
		m_containerTrans = m_container.GetComponent< RectTransform >();

		// Generate UI elements
		GenerateUIElements();

		// Apply visual settings
		SetupUIVisuals();

		// Finish up
		PositionUIElements();

		m_initialised = true;
	}

	private void GenerateUIElements()
	{
		m_lineGroup = CreateCanvasGroupObject( "Lines" );
		m_fillGroup = CreateCanvasGroupObject( "Fills" );

		// Names come from the enum's ToString, for example Line_Left.
		for (int i = 0; i < 4; i++)
			m_lineImages[i] = CreateImageObject( LINE_OBJ_NAME_FORMAT + (Borders.Types)i, m_lineGroup.transform, out m_lineRects[i] );
		for (int i = 0; i < 4; i++)
			m_fillImages[i] = CreateImageObject( BLOCK_OBJ_NAME_FORMAT + (Borders.Types)i, m_fillGroup.transform, out m_fillRects[i] );
	}

	private Image CreateImageObject( string name, Transform parent, out RectTransform imageTransform )
	{
		GameObject newObj = new GameObject(name, typeof( Image ) );
		// Passing false for worldPositionStays keeps the new object's local layout relative to its
		// parent; copying the layer keeps it on the container's layer.
		newObj.transform.SetParent(parent, false);
		newObj.layer = m_container.layer;
		Image img = newObj.GetComponent< Image >();
		imageTransform = img.rectTransform;
		imageTransform.localScale = Vector3.one;

		return img;
	}

	private CanvasGroup CreateCanvasGroupObject( string name )
	{
		CanvasGroup newgroup = new GameObject( name, typeof( RectTransform ), typeof( CanvasGroup ) ).GetComponent< CanvasGroup >();
		// Not blocking raycasts lets clicks pass through the overlay.
		newgroup.blocksRaycasts			= false;
		RectTransform newGroupTrans		= newgroup.GetComponent< RectTransform >();
		newGroupTrans.SetParent( m_container.transform, false );
		newGroupTrans.gameObject.layer	= m_container.layer;
		// Anchors 0 to 1 with zero sizeDelta stretch the group over the whole container.
		newGroupTrans.anchorMin			= Vector2.zero;
		newGroupTrans.anchorMax			= Vector2.one;
		newGroupTrans.sizeDelta			= Vector2.zero;
		newGroupTrans.localScale		= Vector3.one;

		return newgroup;
	}

	private void PositionUIElements()
	{
		// Line positions
		Vector2 botLeftCornerPos	= new Vector2( m_borders.LeftPercent / 100, m_borders.BottomPercent / 100 );
		Vector2 topLeftCornerPos	= new Vector2( m_borders.LeftPercent / 100, 1 - m_borders.TopPercent / 100 );
		Vector2 topRightCornerPos	= new Vector2( 1 - m_borders.RightPercent / 100, 1 - m_borders.TopPercent / 100 );
		Vector2 botRightCornerPos	= new Vector2( 1 - m_borders.RightPercent / 100, m_borders.BottomPercent / 100 );
		// Left vertical line
		m_lineRects[0].pivot		= new Vector2( 0, 0.5f );
		m_lineRects[0].anchorMin	= botLeftCornerPos;
		m_lineRects[0].anchorMax	= topLeftCornerPos;
		m_lineRects[0].sizeDelta	= new Vector2( m_borders.LineWidth, 0 );
		// Right vertical line
		m_lineRects[1].pivot		= new Vector2( 1, 0.5f );
		m_lineRects[1].anchorMin	= botRightCornerPos;
		m_lineRects[1].anchorMax	= topRightCornerPos;
		m_lineRects[1].sizeDelta	= new Vector2( m_borders.LineWidth, 0 );
		// Top horizontal line
		m_lineRects[2].pivot		= new Vector2( 0.5f, 1 );
		m_lineRects[2].anchorMin	= topLeftCornerPos;
		m_lineRects[2].anchorMax	= topRightCornerPos;
		m_lineRects[2].sizeDelta	= new Vector2( 0, m_borders.LineWidth );
		// Bottom horizontal line
		m_lineRects[3].pivot		= new Vector2( 0.5f, 0 );
		m_lineRects[3].anchorMin	= botLeftCornerPos;
		m_lineRects[3].anchorMax	= botRightCornerPos;
		m_lineRects[3].sizeDelta	= new Vector2( 0, m_borders.LineWidth );

		// Fill block positions
		Vector2 leftPos				= new Vector2( m_borders.LeftPercent / 100, 0 );
		Vector2 leftTopPos			= new Vector2( m_borders.LeftPercent / 100, 1 );
		Vector2 rightTopPos			= new Vector2( 1 - m_borders.RightPercent / 100, 1 );
		Vector2 rightPos			= new Vector2( 1 - m_borders.RightPercent / 100, 0 );
		// Left block
		m_fillRects[0].anchorMin	= Vector2.zero;
		m_fillRects[0].anchorMax	= leftTopPos;
		m_fillRects[0].sizeDelta	= Vector2.zero;
		// Right block
		m_fillRects[1].anchorMin	= rightPos;
		m_fillRects[1].anchorMax	= Vector2.one;
		m_fillRects[1].sizeDelta	= Vector2.zero;
		// Top block
		m_fillRects[2].anchorMin	= topLeftCornerPos;
		m_fillRects[2].anchorMax	= rightTopPos;
		m_fillRects[2].sizeDelta	= Vector2.zero;
		// Bottom block
		m_fillRects[3].anchorMin	= leftPos;
		m_fillRects[3].anchorMax	= botRightCornerPos;
		m_fillRects[3].sizeDelta	= Vector2.zero;
	}

	private void SetupUIVisuals()
	{
		// Apply visual settings
		m_lineGroup.alpha = m_borders.LineAlpha;
		// Alpha is set per group, so all four images in a group share one fade.
		m_fillGroup.alpha = m_borders.FillAlpha;
	}
}
