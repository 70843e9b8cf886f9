/*
 * Drives one challenge row in the mission details panel. SetUp reads the challenge at a level and
 * index, chooses patrol or objective display, and caches the best and newly unlocked star counts,
 * clearing the newly unlocked count on the challenge. OnEnable then draws the stars, animating new
 * ones through delayed coroutines that play a glow sound whose pitch rises with each medal.
 * Refresh stores the selection state, and while the row is selected LateUpdate grows a line from
 * the row to the focused mission's connector on the 3D map, with a spinning dot at its tip;
 * deselecting shrinks the line away. Select hands the index back to the parent details panel.
 */
using GameSparks.Api;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMissionChallenge : MonoBehaviour
{
    [SerializeField]
    private PTTextMeshPro m_challengeName;
    [SerializeField]
    private Image m_challengeIcon;
    [SerializeField]
    private Image[] m_medalIcons;

    [SerializeField]
    private Sprite m_medalSpriteLit;
    [SerializeField]
    private Sprite m_medalSpriteUnlit;

    [SerializeField]
    private Image m_patrolIcon;
    [SerializeField]
    private UIMissionDetails m_parentMissionDetails;
    [SerializeField]
    private MissionIcons m_missionIcons;

    [SerializeField]
    private UINavButton m_button;
    [SerializeField]
    private GameObject m_newIndicator;

    [SerializeField]
    private PTTweener m_selectedTweener;
    [SerializeField]
    private UIMapLineRenderer m_mapLineRenderer;
    [SerializeField]
    private GameObject m_mapLineEnd;
    [SerializeField]
    private float m_dotSpinSpeed = 25;
    /// <summary>
    /// Reused by LateUpdate every frame to rebuild the line's points without allocating a new list.
    /// </summary>
    private List<Vector2> m_linePoints = new List<Vector2>();

    /// <summary>
    /// Index within the level's challenges, sent back to the parent panel by Select.
    /// </summary>
    private int m_challengeIndex;
    /// <summary>
    /// Line reveal amount from 0 to 1; it rises at 2 per second while selected and falls at 4 per
    /// second otherwise.
    /// </summary>
    private float m_fLineVisibility = 0;
    private bool m_isSelected = false;

    // CR 4032
    private int m_bestStars;
    /// <summary>
    /// Zeroed in OnDisable, so if the row is re-enabled without a new SetUp, the stars are drawn
    /// already lit instead of animating again.
    /// </summary>
    private int m_amountOfNewStars;
    // Star's light up sound
    const string kMedalGlowAudioID = "FrontEnd_Medal_Glow";
    AudioSource m_audioSrc;
    /// <summary>
    /// The first animated medal plays at this pitch and each later medal index adds kPitchStep, so
    /// medals 0, 1 and 2 play at 0.9, 0.95 and 1.0.
    /// </summary>
    const float kStartPitch = 0.9f;
    const float kPitchStep = 0.05f;

    public void Init()
    {
        m_fLineVisibility = 0;
        m_isSelected = false;

        // Clears the selection state and the line; UIMissionDetails calls this through the holder
        // when the panel is entered.
        m_selectedTweener.Reset();
    }

    public void SetUp(GameDataLevel level, int challengeIndex)
    {
        m_challengeIndex = challengeIndex;

        // Stays hidden until LateUpdate finds the row selected with line visibility above zero.
        m_mapLineRenderer.gameObject.SetActive(false);

        GameDataChallenge challenge = level.GetChallenge(challengeIndex);
        
        // Patrols show a generic name and the patrol icon and hide all three medals; the cached
        // star counts are not updated in this branch.
        if ( challenge.IsPatrol() )
        {
            m_challengeName.text = GameText.Get("STR_PATROL_MISSION_LOWER");

            m_challengeIcon.gameObject.SetActive(false);
            m_patrolIcon.gameObject.SetActive(true);

            for (int j = 0; j < 3; j++)
            {
                m_medalIcons[j].gameObject.SetActive(false);
            }
        }
        else
        {
            m_challengeIcon.gameObject.SetActive(true);
            m_challengeIcon.sprite = m_missionIcons.GetSprite(challenge.GetID());

            m_patrolIcon.gameObject.SetActive(false);
            // The objective name key is built from the upper-cased challenge ID.
            m_challengeName.text = GameText.Get("STRL_OBJECTIVE_" + challenge.GetID().ToUpper());

            for (int j = 0; j < 3; j++)
            {
                m_medalIcons[j].gameObject.SetActive(true);
            }

            m_bestStars = challenge.GetBestStars();
            m_amountOfNewStars = challenge.GetNewlyUnlockedStarCount();
            // Because the count is cleared right after it is read, only this SetUp sees the new
            // stars; a later SetUp reads zero.
            challenge.ClearNewlyUnlockedStarCount();
        }

        m_newIndicator.SetActive(challenge.GetNewlyUnlocked());
    }

    // CR 4032 (this method moved to OnEnable to trigger the sound
    //          everytime the win score dialog comes back from OffLine mode)
    void OnEnable()
    {
        // Uses the values cached by the last SetUp. On an enable before any SetUp both values are
        // zero, so all three medals show unfilled.
        SetupStars(m_bestStars, m_amountOfNewStars);
    }

    // Weapon's medal verification for OnBack Navigation
    void OnDisable()
    {
        m_amountOfNewStars = 0;
    }

    // CR 4032: FIX bug on none unlock reward star
    private void SetupStars(int bestStars, int newlyUnlockedStars)
    {
        // Three stars use the FilledStar_All sprite, fewer use FilledStar. Earlier earned stars
        // are lit at once, and the last newlyUnlockedStars earned ones start unfilled and light
        // one by one. Example: bestStars 2, newly 1 gives medal 0 filled now, medal 1 lit after
        // 0.7 s, and medal 2 unfilled.
        if ( bestStars == 3 )
        {
            int MedalIndex = 0;
            // 4032 a Bug - New color star after mission reward star
            for ( ; MedalIndex < 3-newlyUnlockedStars ; MedalIndex++ )  
            {
                m_medalIcons[MedalIndex].sprite = m_missionIcons.GetSprite(MissionIcons.SpriteID.FilledStar_All);
                // Child 0 is the overlay that carries the animated filled star; it is hidden for
                // stars that need no animation.
                m_medalIcons[MedalIndex].transform.GetChild(0).gameObject.SetActive(false);
            }
            int number = 0;
            for ( ; MedalIndex < 3 ; MedalIndex++ )
            {
                m_medalIcons[MedalIndex].sprite = m_missionIcons.GetSprite(MissionIcons.SpriteID.UnfilledStar);
                // The filled sprite goes on the overlay's own child, so the base medal shows
                // unfilled until the coroutine switches the overlay on.
                m_medalIcons[MedalIndex].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = m_missionIcons.GetSprite(MissionIcons.SpriteID.FilledStar_All);
                GameObject medal = m_medalIcons[MedalIndex].transform.GetChild(0).gameObject;
                // Each new star waits 0.7 s longer than the one before: 0.7, 1.4, 2.1.
                float delayTime = (number + 1) * 0.7f;
                StartCoroutine(DelayedMedalSetActive(medal, delayTime, MedalIndex));
                number++;
            }
        }
        else
        {
            int MedalIndex = 0;
            // 4032 a Bug - New color star after mission reward star
            for (; MedalIndex < bestStars-newlyUnlockedStars ; MedalIndex++ )
            {
            m_medalIcons[MedalIndex].sprite = m_missionIcons.GetSprite(MissionIcons.SpriteID.FilledStar);
                m_medalIcons[MedalIndex].transform.GetChild(0).gameObject.SetActive(false);
            }
            int number = 0;
            for ( ; MedalIndex < bestStars ; MedalIndex++ )
            {
                m_medalIcons[MedalIndex].sprite = m_missionIcons.GetSprite(MissionIcons.SpriteID.UnfilledStar);
                m_medalIcons[MedalIndex].transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = m_missionIcons.GetSprite(MissionIcons.SpriteID.FilledStar);
                GameObject medal = m_medalIcons[MedalIndex].transform.GetChild(0).gameObject;
                float delayTime = (number + 1) * 0.7f;
                StartCoroutine(DelayedMedalSetActive(medal, delayTime, MedalIndex));
                number++;
            }
            // Stars not yet earned stay unfilled with no overlay.
            for ( ; MedalIndex < 3 ; MedalIndex++ )
            {
                m_medalIcons[MedalIndex].sprite = m_missionIcons.GetSprite(MissionIcons.SpriteID.UnfilledStar);
                m_medalIcons[MedalIndex].transform.GetChild(0).gameObject.SetActive(false);
            }
        
        }
    }

    /// <summary>
    /// Hides the overlay, waits, plays the glow sound at a pitch set by medal index, then shows the
    /// overlay. Unity stops coroutines when the object is deactivated, and OnDisable has zeroed the
    /// new-star count, so the next OnEnable draws an interrupted medal as already lit.
    /// </summary>
    IEnumerator DelayedMedalSetActive(GameObject go, float delayTime, int i)
    {
        if(null != go)
        {
            go.SetActive(false);
            yield return new WaitForSeconds(delayTime);

            // Sounds to report the star hitting the interface
            m_audioSrc = PTAudio.GetInstance().Play(kMedalGlowAudioID, Vector3.zero, 1f, false, transform, false);

            // Set the sound pitch
            if (null != m_audioSrc)
            {
                m_audioSrc.pitch = kStartPitch + (kPitchStep * i);
            }
            
            go.SetActive(true);
        }
    }

    /// <summary>
    /// When selected, LateUpdate also runs once right away so the line is placed in the same frame.
    /// </summary>
    public void Refresh(bool selected)
    {
        m_isSelected = selected;
        m_selectedTweener.Play(selected);
        m_button.SetSelected(selected);

        if (selected)
        {
            LateUpdate();
        }
    }

    public void Select()
    {
        // The parent checks the index against its unlocked count and then rebuilds every holder.
        m_parentMissionDetails.SelectChallenge(m_challengeIndex);
    }

    /// <summary>
    /// Public because Refresh calls it directly; Unity also calls it every frame.
    /// </summary>
    public void LateUpdate()
    {
        if (m_isSelected)
        {
            // The line only starts growing once the selection tween has finished.
            if (!m_selectedTweener.IsTweening())
                m_fLineVisibility = Mathf.Clamp01(m_fLineVisibility += Time.deltaTime * 2);
        }
        else
        {
            // Hiding runs at twice the growing speed, so a fully shown line is gone in 0.25 s.
            m_fLineVisibility = Mathf.Clamp01(m_fLineVisibility -= Time.deltaTime * 4);
        }

        bool bLineVisible = m_fLineVisibility > 0;

        // The map projection below runs only while some of the line is still visible.
        m_mapLineRenderer.gameObject.SetActive(bLineVisible);
        if (m_mapLineRenderer.gameObject.activeSelf)
        {
            // Projects the focused mission's connector through the 3D map camera to screen space,
            // then back through the UI camera and into the line renderer's local space, so both
            // ends of the line share one frame.
            MapElements mapElements = FrontEnd.GetInstance().GetMapElements();
            Camera mapCamera = FrontEnd.GetInstance().Get3DCamera();
            Camera UICamera = PTUIScreenManager.GetMainCamera();

            MissionModel currentMission = mapElements.GetFocusMission();
            Vector3 endPoint = currentMission.GetMissionDetailsUIConnector().transform.position;
            Vector3 mapCameraScreenPoint = mapCamera.WorldToScreenPoint(endPoint);
            // Screen depth is dropped; only x and y matter for the flat line.
            mapCameraScreenPoint.z = 0;
            endPoint = UICamera.ScreenToWorldPoint(mapCameraScreenPoint);
            Vector3 endPointLocal = m_mapLineRenderer.transform.InverseTransformPoint(endPoint);
            endPointLocal.z = 0;

            // Distance of line between the challenge box and the mission details panel
            float fLocalDistance = Mathf.Min(Mathf.Abs(endPointLocal.x), Mathf.Abs(endPointLocal.y));
            fLocalDistance = Mathf.Max(0, fLocalDistance);
            // The corner bevel is the smaller of the two local distances, capped at 64. An end at
            // (300, -200) gives min(300, 200) = 200, capped to 64.
            float offset = Mathf.Min(fLocalDistance, 64);

            // Each offset takes the sign of the end point, so the bevel bends toward it.
            float offsetX = endPointLocal.x > 0 ? offset : -offset;
            float offsetY = endPointLocal.y > 0 ? offset : -offset;

            m_linePoints.Clear();
            m_linePoints.Add(new Vector2(0, 0));

            // The path runs along x, cuts a 45-degree corner and then runs along y. With end (300,
            // -200) and offset 64 the points are (0,0), (236,0), (300,-64), (300,-200).
            if (offset > 0)
            {
                m_linePoints.Add(new Vector2(endPointLocal.x - offsetX, 0));
                m_linePoints.Add(new Vector2(endPointLocal.x, offsetY));
            }
            else
            {
                // With zero offset, which happens when the end lies on an axis, the path is a
                // plain corner at (x, 0).
                m_linePoints.Add(new Vector2(endPointLocal.x, 0));
            }
            
            m_linePoints.Add(new Vector2(endPointLocal.x, endPointLocal.y));
            
            m_mapLineRenderer.points = m_linePoints;
            // SmoothStep eases both the reveal and the dot's position along the path.
            float frac = Mathf.SmoothStep(0, 1, m_fLineVisibility);
            Vector2 linePoint = m_mapLineRenderer.GetPositionOnLine(frac);
            m_mapLineRenderer.SetRevealPercentage(frac);

            m_mapLineEnd.transform.localPosition = linePoint;
            // The dot spins about z at m_dotSpinSpeed degrees per second.
            m_mapLineEnd.transform.Rotate(Vector3.forward, Time.deltaTime * m_dotSpinSpeed);
        }
    }


}
