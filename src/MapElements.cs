/*
 * Drives the campaign map: it builds a list of available chapter roots, shows the one or two
 * chapters nearest a fractional scroll position, and moves a camera-position object between
 * chapter roots. SetUpAvailableChapters must run before most queries; UpdateMapDisplay calls it
 * lazily while the list is still null. Missions are the direct children of each chapter root,
 * addressed by an index into the available list and a child index. AssignFocusMission picks a
 * focus model. Selecting it hides all other mission models and makes UpdateMapDisplay spin it
 * instead of scrolling, and deselecting restores its rotation and shows every model again.
 */
using UnityEngine;

public class MapElements : MonoBehaviour {

	[SerializeField]	private GameObject m_grid;
	/// <summary>
	/// The last entry is the endless chapter; each earlier entry i is checked as campaign chapter
	/// id i + 1.
	/// </summary>
	[SerializeField]	public GameObject[] m_chapters;
	[SerializeField]	private float m_separation;
    [SerializeField]    private float m_verticalOffsetOnEntry = 0.13f;
    [SerializeField]    private float m_verticalSpeed = 0.9f;

    [SerializeField]    private Vector3 m_cameraOffsetFromMissionModel;
    [SerializeField]    private GameObject m_mapCameraPositionObj;

    [SerializeField]    private Vector3 m_cameraOffsetFromChapterRoot;
    [SerializeField]    private float m_cameraTargetHeightOnChapterRoot;

    [SerializeField]    private float m_mapZoomFor43Aspect = 1.15f;
    [SerializeField]    private float m_missionZoomFor43Aspect = 1.35f;

	/// <summary>
	/// Fractional index into the available list, set by SetChapterPosition; for example, 1.3 lies
	/// between available chapters 1 and 2.
	/// </summary>
	private float m_chapterScrollPos;
	/// <summary>
	/// Enter sets this to -1; UpdateMapDisplay recomputes it from the scroll position.
	/// </summary>
	private int m_activeChapter;
	private float m_gridSpacing;
	private PTValueTweener m_inOutOffset;
	private GameObject[] m_availableChapterList; //This ignores locked chapters
	private MissionModel m_focusMission;
	/// <summary>
	/// While true, UpdateMapDisplay only rotates m_focusMission and skips the chapter visibility
	/// and camera updates.
	/// </summary>
	private bool m_focusMissionSelected;

	void Awake()
	{
		m_chapterScrollPos = 0.0f;
		m_activeChapter = 0;
		m_inOutOffset = new PTValueTweener( (float) m_verticalSpeed, false, false );
		m_focusMission = null;
		m_focusMissionSelected = false;

		// Starts hidden; Enter activates it.
		gameObject.SetActive( false );
	}

	/// <summary>
	/// Deactivates each campaign chapter and copies the available ones, in chapter order, into a
	/// list sized by GameData's available count. It then puts the endless chapter in the next slot.
	/// The count must include that slot, so two available campaign chapters need a count of three.
	/// </summary>
	public void SetUpAvailableChapters()
	{
		int numAvailable = GameData.GetInstance().GetNumAvailableCampaignMapChapters();

		m_availableChapterList = new GameObject[numAvailable];
		int availableId = 0;

		for( int i = 0; i < m_chapters.Length - 1; ++i )
		{
			m_chapters[i].SetActive( false );

			int chapterId = i + 1;

			if( GameData.GetInstance().GetChapter( chapterId ).IsAvailable() )
			{
				m_availableChapterList[availableId] = m_chapters[i];
				availableId++;
			}
		}

		//Set Endless - Always Available
		m_availableChapterList[availableId] = m_chapters[m_chapters.Length - 1];
        // Resets the mission models only in the chapters just listed.
        ResetAllMissionModels();
	}

	public void UpdateMapDisplay () {

		if( m_availableChapterList == null )
		{
			SetUpAvailableChapters();
		}

		if( m_focusMissionSelected )
		{
                // Spins the model about its up axis at 25 degrees per second.
                m_focusMission.transform.Rotate(Vector3.up, 25 * Time.deltaTime);
		}
		else
		{
			// Rounds the scroll position and clamps it to the list, so 1.3 gives active chapter 1.
			m_activeChapter = Mathf.Clamp( Mathf.RoundToInt( m_chapterScrollPos ), 0, m_availableChapterList.Length - 1);

			// The neighbour that the scroll leans toward also stays visible. For example, 1.3
			// keeps chapter 2 shown, and 0.7 rounds to 1 and keeps chapter 0; an exact integer
			// leaves only one chapter.
			int activeNotHiddenChapter = -1;

			if( m_chapterScrollPos > m_activeChapter )
			{
				activeNotHiddenChapter = m_activeChapter + 1;
			}
			if( m_chapterScrollPos < m_activeChapter )
			{
				activeNotHiddenChapter = m_activeChapter - 1;
			}

			for( int i = 0; i < m_availableChapterList.Length; ++i )
			{
				bool chapterIsUnlocked = IsChapterUnlocked( i );

				// A chapter is shown only if it is unlocked and is either the active chapter or
				// that neighbour.
				bool chapterIsActive = ( chapterIsUnlocked && ( i == m_activeChapter || i == activeNotHiddenChapter ) );

				// SetActive is called only when the state actually changes.
				if( m_availableChapterList[i].activeSelf != chapterIsActive )
				{
					m_availableChapterList[i].SetActive( chapterIsActive );
				}
			}

			m_inOutOffset.Update();

			// Forces each chapter root's local y to zero on every update.
			for( int i = 0; i < m_availableChapterList.Length; ++i )
			{
				Vector3 chapterPos = m_availableChapterList[i].transform.localPosition;
				chapterPos.y = 0.0f;
				m_availableChapterList[i].transform.localPosition = chapterPos;
			}

            MissionsUpdateCameraPosition();
		}
	}

	/// <summary>
	/// Indices below GameData's available count ask GameDataUnlocking about chapter id index + 1,
	/// except the last list index, which always counts as unlocked. Any other index is locked.
	/// </summary>
	private bool IsChapterUnlocked( int mapChapterIndex )
	{
		int chapterId = mapChapterIndex + 1;

		bool optionCompleted = false;

		if( mapChapterIndex < GameData.GetInstance().GetNumAvailableCampaignMapChapters() )
		{
			//Because the MissionsScreen keeps this gameobject alive, the SetActive will have been called on it already
			//So must ensure that the endless level is always visible and not ready unlock prepared
			if( mapChapterIndex == m_availableChapterList.Length - 1 )
			{
				return true;
			}
			else
			{
				return GameDataUnlocking.GetChapterUnlocked( chapterId, ref optionCompleted );
			}
		}
		return false;
	}

	public void Enter()
	{
		// Resets and restarts the in/out tweener; no chapter counts as active until the next
		// display update.
		m_inOutOffset.Reset();
		m_inOutOffset.Start();
		m_activeChapter = -1;

		gameObject.SetActive( true );
		m_grid.SetActive( true );
	}

	public void Exit()
	{
		// Reverses the tweener but hides the map and its grid immediately.
		m_inOutOffset.Backward();

		gameObject.SetActive( false );
		m_grid.SetActive( false );
	}

	public bool IsEnabled()
	{
		return gameObject.activeSelf;
	}

	public void SetChapterPosition( float chapterScrollPos )
	{
		m_chapterScrollPos = chapterScrollPos;
	}

	public int GetNumAvailableChapters()
	{
		return m_availableChapterList.Length;
	}

	public Vector3 GetMissionPosition( int mission )
	{
		// Uses the chapter that UpdateMapDisplay computed last.
		return GetMissionPosition( m_activeChapter, mission );
	}

	private Vector3 GetFocusMissionLookAtPosition()
	{
		return m_focusMission.transform.position;
	}

	public MissionModel GetFocusMission()
	{
		return m_focusMission;
	}

	public Vector3 GetMissionPosition( int chapter, int mission )
	{
		//this warns about using the array GET method, however its only called on button release!
		GameObject missionObject = m_availableChapterList[chapter].transform.GetChild( mission ).gameObject;

		GameObject uiConnector = missionObject.GetComponent<MissionModel>().GetUIConnector();

		// Prefers the mission's UI connector position and falls back to the mission object's own
		// position.
		if( uiConnector == null )
		{
			return missionObject.transform.position;
		}
		else
		{
			return uiConnector.transform.position;
		}
	}

	public MissionModel GetMissionModel( int chapter, int mission )
	{
		//this warns about using the array GET method, however its only called on button release!
		GameObject missionObject = m_availableChapterList[chapter].transform.GetChild( mission ).gameObject;

		return missionObject.GetComponent<MissionModel>();
	}

	public Vector2 GetLabelOffset( int chapter, int mission )
	{
		//this warns about using the array GET method, however its only called on button release!
		GameObject missionObject = m_availableChapterList[chapter].transform.GetChild( mission ).gameObject;

		Vector2 offsetScale = missionObject.GetComponent<MissionModel>().GetLabelOffset();
			
		return offsetScale;
	}

	public int GetNumMissions( int chapter )
	{
		return m_availableChapterList[chapter].transform.childCount;
	}

	public string GetMissionID( int chapter, int mission, ref bool active )
	{
		//this warns about using the array GET method, however its only called on button release!
		MissionModel missionObject = m_availableChapterList[chapter].transform.GetChild( mission ).GetComponent<MissionModel>();
		// Reports whether the mission object itself is active, regardless of its parents.
		active = missionObject.gameObject.activeSelf;
		return missionObject.GetMissionID();
	}

	/// <summary>
	/// Hides every mission model except m_focusMission; with no focus assigned, all models are
	/// hidden.
	/// </summary>
	public void SelectFocusMission()
	{
		m_focusMissionSelected = true;

		if( m_availableChapterList != null )
		{
			for( int i = 0; i < m_availableChapterList.Length; ++i )
			{
				if( m_availableChapterList[i] != null )
				{
					Transform chapter = m_availableChapterList[i].transform;

					for( int j = 0; j < chapter.childCount; ++j )
					{
						GameObject mission = chapter.GetChild( j ).gameObject;

						MissionModel missionModel = mission.GetComponent<MissionModel>();

						if( missionModel != null && m_focusMission != missionModel )
						{
							missionModel.Hide();
						}
					}
				}
				
			}
		}
	}

    public void ResetAllMissionModels()
    {
		if( m_availableChapterList != null )
		{
			for( int i = 0; i < m_availableChapterList.Length; ++i )
			{
				Transform chapter = m_availableChapterList[i].transform;

				for( int j = 0; j < chapter.childCount; ++j )
				{
					GameObject mission = chapter.GetChild( j ).gameObject;

					MissionModel missionModel = mission.GetComponent<MissionModel>();

					if( missionModel != null )
					{
						missionModel.Reset();
					}
				}
			}
		}
    }

	/// <summary>
	/// Restores the focus model's rotation and clears the focus. It then shows every mission model
	/// in the available chapters, whether or not a focus was selected.
	/// </summary>
	public void DeselectFocusMission()
	{
		if( m_focusMissionSelected )
		{
			if( m_focusMission != null )
			{
				m_focusMission.ResetRotation();
			}

			m_focusMissionSelected = false;
			m_focusMission = null;
		}

		if( m_availableChapterList != null )
		{
			for( int i = 0; i < m_availableChapterList.Length; ++i )
			{
				Transform chapter = m_availableChapterList[i].transform;

				for( int j = 0; j < chapter.childCount; ++j )
				{
					GameObject mission = chapter.GetChild( j ).gameObject;
					
					MissionModel missionModel = mission.GetComponent<MissionModel>();
					missionModel.Show();
				}
			}
		}
	}

	/// <summary>
	/// Searches all available chapters for the model whose mission index matches. The break leaves
	/// only the inner loop, so the scan continues into later chapters and a later match replaces an
	/// earlier one. With no match, m_focusMission keeps its previous value.
	/// </summary>
	public void AssignFocusMission( int missionIndex )
	{
		for( int i = 0; i < m_availableChapterList.Length; ++i )
		{
			Transform chapter = m_availableChapterList[i].transform;
			
			for( int j = 0; j < chapter.childCount; ++j )
			{
				GameObject mission = chapter.GetChild( j ).gameObject;

				MissionModel model = mission.GetComponent<MissionModel>();

				if( missionIndex == model.GetMissionIndex() )
				{
					m_focusMission = model;
					break;
				}
			}
		}
	}

    /// <summary>
    /// Needs a focus mission. The offset is scaled by a lerp from 1 to the 4:3 zoom by the aspect
    /// modifier; for example, modifier 0.5 with zoom 1.35 scales it by 1.175.
    /// </summary>
    public void ModifyNextCameraPositionToPointAtMissionModel( string cameraPositionName )
    {
        GameObject endPos = FrontEnd.GetInstance().GetCameraPositionObject( cameraPositionName );

        Vector3 missionPos = GetFocusMissionLookAtPosition();

        float modifier = Mathf.Lerp(1.0f, m_missionZoomFor43Aspect, FrontEnd.GetAspectModifier());

        endPos.transform.localPosition = missionPos + (m_cameraOffsetFromMissionModel * modifier);
    }

    /// <summary>
    /// Blends between the rounded chapter and the neighbour that the scroll leans toward. For
    /// example, 2.25 gives major 2, minor 3 and lerp 0.25, and 1.8 gives major 2, minor 1 and lerp
    /// 0.2. Clamping makes a scroll past either end reuse the edge chapter.
    /// </summary>
    private void MissionsUpdateCameraPosition()
    {
        int lastChapter = Mathf.RoundToInt( m_chapterScrollPos );

        float offset = m_chapterScrollPos - lastChapter;

        int minorChapter = lastChapter;
        float lerpAmount = 0.0f;

        if( offset > 0.0f )
        {
            minorChapter = lastChapter + 1;
            lerpAmount = offset;
        }
        if( offset < 0.0f )
        {
            minorChapter = lastChapter - 1;
            lerpAmount = -offset;
        }

        lastChapter = Mathf.Clamp( lastChapter, 0, m_availableChapterList.Length - 1 );
        minorChapter = Mathf.Clamp( minorChapter, 0, m_availableChapterList.Length - 1 );

        GameObject major = m_availableChapterList[ lastChapter ];
        GameObject minor = m_availableChapterList[ minorChapter ];

        Vector3 camPos1 = major.transform.position +  m_cameraOffsetFromChapterRoot;
        Vector3 camTargetPos1 = major.transform.position;
        camTargetPos1.y +=  m_cameraTargetHeightOnChapterRoot;

        Vector3 camPos2 = minor.transform.position +  m_cameraOffsetFromChapterRoot;
        Vector3 camTargetPos2 = minor.transform.position;
        camTargetPos2.y +=  m_cameraTargetHeightOnChapterRoot;

        Vector3 finalCameraPos    = Vector3.Lerp(camPos1, camPos2, lerpAmount);
        Vector3 finalCameraTarget = Vector3.Lerp(camTargetPos1, camTargetPos2, lerpAmount);

        // The position is rebuilt from the target plus this vector times lookUpFactor, so at 1.0
        // it is unchanged.
        Vector3 projectedPosition_toPreventCameraLookingDown = (finalCameraPos - finalCameraTarget);

        float lookUpFactor = 1.0f;

        finalCameraPos = finalCameraTarget + (projectedPosition_toPreventCameraLookingDown * lookUpFactor);

        m_mapCameraPositionObj.transform.position = finalCameraPos;

        // The position object ends up facing the blended target point, which sits
        // m_cameraTargetHeightOnChapterRoot above the chapter roots.
        m_mapCameraPositionObj.transform.LookAt( finalCameraTarget );
    }
}
