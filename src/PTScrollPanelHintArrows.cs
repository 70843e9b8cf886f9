/*
 * Shows arrows at the edges of a ScrollRect that point toward content lying beyond the visible
 * area. Setup runs once, at the point chosen by InitMode, and builds one parent object plus a hint
 * prefab for each edge of each scrolled axis; later calls to Reset refresh instead. Refresh
 * recalculates cached limits from the viewport and content sizes, and RefreshArrowVis then
 * compares the content's anchoredPosition with those limits to turn each arrow on or off. Scroll
 * events check visibility again, and Update polls the content size to catch resizes. Hide and
 * drag-hiding suppress the arrows, and Reset clears only the drag-hiding.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( ScrollRect ) )]
[RequireComponent( typeof( RectTransform ) )]
public class PTScrollPanelHintArrows : MonoBehaviour
{
	/// <summary>
	/// Small tolerance added to DeadZone in every limit, so float noise at an edge does not flip an
	/// arrow.
	/// </summary>
	const float c_pixelError 			= 0.1f;
	/// <summary>
	/// Resources path loaded when no prefab is assigned.
	/// </summary>
	const string c_defaultPrefabPath 	= "Prefabs/UIComponents/StandardScrollHintArrow";

	[SerializeField] private PTScrollPanelHintLayout m_prefabOrNone;

	/// <summary>
	/// When true, a scroll event that arrives while the left mouse button is held hides the arrows
	/// until the next Reset.
	/// </summary>
	[SerializeField] private bool HideOnMove;

	public enum InitModes
	{
		Awake,
		Start,
		StartPlusOneFrame,
		OnEnable,
		OnEnablePlusOneFrame,
	}
	
	[SerializeField] private InitModes InitMode = (InitModes.StartPlusOneFrame);
	/// <summary>
	/// The content must move more than this distance, plus c_pixelError, past its rest position
	/// before the matching arrow appears.
	/// </summary>
	[SerializeField] private int DeadZone = 100;
	
	//just a direct reference to an empty parent thing that can be disabled & is positioned under RectTransform
	private GameObject LeftArrow;
	private GameObject RightArrow;
	private GameObject TopArrow;
	private GameObject BottomArrow;

	private bool		m_initialised;
	private ScrollRect 	m_scrollRect;
	private RectTransform 	m_rectTrans;
	/// <summary>
	/// -99 lies far outside the 0..1 normalized range, so the first scroll event after Init counts
	/// as a change.
	/// </summary>
	private Vector2 		m_lastKnownScrollPos 	= new Vector2(-99,-99);
	private float 			m_lastKnownContentWidth;
	private float 			m_lastKnownContentHeight;
	/// <summary>
	/// Set only by Hide; nothing in this class clears it.
	/// </summary>
	private bool			m_hiddenByRequest;
	/// <summary>
	/// Set by drag-hiding in OnScroll and cleared by Reset.
	/// </summary>
	private bool			m_hiddenByMovement;
	
	/// <summary>
	/// Thresholds in the content's anchoredPosition space. CalculateScrollingLimits writes them and
	/// RefreshArrowVis reads them.
	/// </summary>
	private float 			m_cachedScrollLimit_xMin;
	private float 			m_cachedScrollLimit_xMax;
	private float 			m_cachedScrollLimit_yMin;
	private float 			m_cachedScrollLimit_yMax;

	public void Hide()
	{
		m_hiddenByRequest = true;
		HideArrows();
	}
	
	void Awake()
	{
		// Each of Awake, Start and OnEnable acts only when it matches InitMode. OnEnable runs on
		// every re-enable, and after the first run Reset takes the Refresh path.
		if(InitMode == InitModes.Awake)
		{
			Reset();
		}
	}
	
	void Start()
	{
		if(InitMode == InitModes.Start)
		{
			Reset();
		}
		else if(InitMode == InitModes.StartPlusOneFrame)
		{
			// The PlusOneFrame modes wait a frame so that layout changes made in the first frame
			// are in place before sizes are read.
			StartCoroutine( WaitOneFrameThenInit() );
		}
	}
	
	void OnEnable()
	{
		if(InitMode == InitModes.OnEnable)
		{
			Reset ();
		}
		else if( InitMode == InitModes.OnEnablePlusOneFrame )
		{
			StartCoroutine( WaitOneFrameThenInit() );
		}
	}
	
	private IEnumerator WaitOneFrameThenInit()
	{
		yield return null;
		Reset();
	}

	void Update()
	{
		// Checks only every 29th frame. A change in content sizeDelta since the last limit
		// calculation triggers a full Refresh.
		if( m_initialised && Time.frameCount % 29 == 0 )
		{
			if(m_lastKnownContentWidth != m_scrollRect.content.sizeDelta.x 
			|| m_lastKnownContentHeight != m_scrollRect.content.sizeDelta.y)
			{
				Refresh();
			}
		}
	}
	
	void OnDestroy()
	{
		if(m_scrollRect != null)
		{
			// Removes the listener that Init added.
			m_scrollRect.onValueChanged.RemoveListener( OnScroll );
		}
	}
	
	
	void Reset()
	{
		// Unity's editor also sends a message named Reset; this guard makes that call do nothing
		// outside play mode.
		if(!Application.isPlaying) return;
		m_hiddenByMovement = false;
		if(m_initialised == false)
		{
			Init();
		}
		else
		{
			Refresh();
		}
	}
	
	private void Init()
	{
		if(m_initialised) return;
		
		if(m_prefabOrNone == null)
		{
			//build with blank component...
			m_prefabOrNone = Resources.Load< PTScrollPanelHintLayout >( c_defaultPrefabPath );//Resources/Prefabs/UIComponents/StandardScrollHintArrow
		}
		//At this point m_prefabOrNone should be valid, certainly at runtime.
		
		m_rectTrans = gameObject.GetComponent< RectTransform >();
		m_scrollRect = gameObject.GetComponent< ScrollRect >();
		m_scrollRect.onValueChanged.AddListener( OnScroll );
		
		// Arrows exist only for axes the ScrollRect scrolls. The others stay null, which
		// HideArrows tolerates and RefreshArrowVis avoids by checking the same flags.
		if( m_scrollRect.horizontal )
		{
			LeftArrow 	= CreateArrow( 'L' );
			RightArrow 	= CreateArrow( 'R' );
		}
		if( m_scrollRect.vertical )
		{
			TopArrow 	= CreateArrow( 'U' );
			BottomArrow = CreateArrow( 'D' );
		}
		
		m_lastKnownScrollPos	= new Vector2(-99f,-99f);
		m_initialised = true;
		
		// If Hide was called before setup, the arrows start hidden.
		if(m_hiddenByRequest)
		{
			HideArrows();
		}
		else
		{
			Refresh();
		}
	}
	
	private void Refresh()
	{
		// Stops inertia before the limits are recalculated, so the positions are compared against
		// fresh limits.
		m_scrollRect.StopMovement();
		CalculateScrollingLimits();
		RefreshArrowVis();
	}
	
	
	/// <summary>
	/// Example: viewport width 400, content sizeDelta and rect width 1000, pivot x 0, DeadZone 100
	/// give xMin -100.1 and xMax 100.1 + (400 - 1000) = -499.9. At x 0 only the right arrow shows,
	/// and at x -600 only the left one does. Vertically, a pivot y of 1 with the same sizes gives
	/// yMax 100.1 and yMin 499.9.
	/// </summary>
	void CalculateScrollingLimits()
	{
			float intendedWidth 			= m_rectTrans.rect.width;
			float intendedHeight 			= m_rectTrans.rect.height;
		
			float contentWidth 				= m_scrollRect.content.sizeDelta.x;
			float contentHeight 			= m_scrollRect.content.sizeDelta.y;
			m_lastKnownContentWidth			= contentWidth;
			m_lastKnownContentHeight		= contentHeight;
			
			float xPivot = m_scrollRect.content.pivot.x * contentWidth;
			float yPivot = (1f-m_scrollRect.content.pivot.y) * contentHeight;
			//position.x off by pivot of cell width * cell width (which is total scroll area width) [similarly vert]
			float totalPivotError = (c_pixelError + DeadZone);
			
			m_cachedScrollLimit_xMin = (xPivot - (totalPivotError));
			m_cachedScrollLimit_xMax = (xPivot + (totalPivotError)) + (intendedWidth - m_scrollRect.content.rect.width);
			
			m_cachedScrollLimit_yMin = (yPivot - (totalPivotError) - (intendedHeight - m_scrollRect.content.rect.height));
			m_cachedScrollLimit_yMax = (yPivot + (totalPivotError));
	}
	
	/// <summary>
	/// Builds an empty parent anchored at the edge named by dir and moves it inward by the prefab's
	/// InsetFromEdge, e.g. 'R' with inset 20 gets anchors (1,0.5), position (-20,0) and a rotation
	/// of 180. The prefab copy sits centred inside it. Any other char keeps the centre anchors,
	/// zero offset and no rotation.
	/// </summary>
	GameObject CreateArrow( char dir )
	{
		//Basic
		GameObject newParentFlatGroup = new GameObject();
		newParentFlatGroup.name = ( "Scroll_arrow_" + dir);
		GameObject returnValue = newParentFlatGroup;
		
		RectTransform rT = returnValue.AddComponent<RectTransform>();
		// Passing false keeps the local values instead of preserving the world position.
		rT.SetParent( this.transform, false );
		rT.localPosition = Vector3.zero;
		rT.SetAsLastSibling();
		
		LayoutElement elem = returnValue.AddComponent<LayoutElement>();
		// Keeps any layout group on this object from positioning the arrow.
		elem.ignoreLayout = true;
		
		//get inset
		PTScrollPanelHintLayout imagePrefab = GameObject.Instantiate(m_prefabOrNone) as PTScrollPanelHintLayout;
		float inset = imagePrefab.InsetFromEdge;
		
		RectTransform imageRT = imagePrefab.GetComponent<RectTransform>();
		imageRT.SetParent( rT, false );
		imageRT.anchorMin = new Vector2(0.5f, 0.5f);
		imageRT.anchorMax = new Vector2(0.5f, 0.5f);
		imageRT.anchoredPosition3D = Vector3.zero;
		
		Vector2 relPos = new Vector2(0.5f, 0.5f);
		Vector2 inOut_offset = new Vector2(0f, 0f);
		float rot = 0;
		switch ( dir )
		{
		case ( 'L' ):
			relPos = new Vector2(0, 0.5f);
			inOut_offset = ( Vector2.right );
			rot = 0;
			break;
		case ( 'R' ):
			relPos = new Vector2(1, 0.5f);
			inOut_offset = ( -Vector2.right );
			rot = 180;
			break;
		case ( 'U' ):
			relPos = new Vector2(0.5f, 1f);
			inOut_offset = ( -Vector2.up);
			rot = 270;
			break;
		case ( 'D' ):
			relPos = new Vector2(0.5f, 0f);
			inOut_offset = ( Vector2.up );
			rot = 90;
			break;
		}

		rT.anchorMin = relPos;
		rT.anchorMax = relPos;
		rT.anchoredPosition3D = ( inOut_offset * inset );
		rT.localRotation = Quaternion.AngleAxis(rot, Vector3.forward);
		
		
		return returnValue;
	}
	
	

	void OnScroll(Vector2 scrollPos)
	{
		if(m_hiddenByMovement == false)
		{
			//hide arrows while moving
			if(HideOnMove)
			{
				if(Input.GetMouseButton(0))
				{
					m_hiddenByMovement = true;
					HideArrows();
				}
			}
		}
		
		// Visibility is refreshed only when the normalized position actually changed and nothing
		// is hiding the arrows, but the last position is recorded on every event.
		Vector2 np = m_scrollRect.normalizedPosition;
		if( np != m_lastKnownScrollPos 
			&& m_hiddenByRequest == false
			&& m_hiddenByMovement == false )
		{
			RefreshArrowVis();
		}
		m_lastKnownScrollPos = np;
	}
	
	void RefreshArrowVis()
	{
		if(m_hiddenByMovement || m_hiddenByRequest) return;
		
		bool l,r,t,b;
		
		if( m_scrollRect.horizontal )
		{
			l =  m_scrollRect.content.anchoredPosition.x < m_cachedScrollLimit_xMin;
			// SetActive is called only when the wanted state differs from the current one.
			if( LeftArrow.activeSelf != l)
				LeftArrow.gameObject.SetActive(l);
				
			r = m_scrollRect.content.anchoredPosition.x > m_cachedScrollLimit_xMax;
			if(RightArrow.activeSelf != r)
				RightArrow.gameObject.SetActive(r);
		}
		
		if( m_scrollRect.vertical)
		{
			t = m_scrollRect.content.anchoredPosition.y > m_cachedScrollLimit_yMax;
			if(TopArrow.activeSelf != t)
				TopArrow.gameObject.SetActive(t);
				
			b = m_scrollRect.content.anchoredPosition.y < m_cachedScrollLimit_yMin;
			if(BottomArrow.activeSelf != b)
				BottomArrow.gameObject.SetActive(b);
		}
	}
	
	void HideArrows()
	{
		if(LeftArrow != null) 	LeftArrow.gameObject.SetActive(false);
		if(RightArrow != null) 	RightArrow.gameObject.SetActive(false);
		if(TopArrow != null) 	TopArrow.gameObject.SetActive(false);
		if(BottomArrow != null) BottomArrow.gameObject.SetActive(false);
	}
}
