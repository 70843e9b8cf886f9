/*
 * Shows a scrollable leaderboard built from pooled LeaderboardEntry rows. Refresh records the
 * leaderboard, partition and view, and asks BackEnd for data. SwitchView changes the tab through
 * RefreshView. OnLeaderboardDataRecieved rebuilds the rows, sizes the grid, scrolls to the local
 * player or the top, and resets the alpha so Update fades the content in. A row tap starts a
 * profile request, and ProcessKnightProfileRequests must be polled to act on its result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject m_leaderboardEntry;

	[SerializeField]
	private Transform m_leaderboardEntryParent;

	[SerializeField]
	private UINavButton[] m_viewTabButtons;

	[SerializeField]
	private PTTextMeshPro m_NoDataMessage;

	[SerializeField]
	private ScrollRect m_ScrollRect;

	[SerializeField]
	private GridLayoutGroup m_Grid;

	[SerializeField]
	private CanvasGroup m_CanvasGroup;

	[SerializeField]
	private PTUIDialogDefinition m_profileErrorDialogDef;

	/// <summary>
	/// True once a non-empty result has been shown. It enables the fade-in, and when false, Refresh
	/// clears the rows.
	/// </summary>
	private bool m_hasData;

	/// <summary>
	/// Set when the MyScore view returns no rows. It selects the "no score yet" message over the
	/// generic one.
	/// </summary>
	private bool m_noScorePosted;

	/// <summary>
	/// Set by a row tap and cleared by Refresh or by a finished poll.
	/// </summary>
	private bool m_knightProfileRequested;

	[SerializeField]
	private bool m_allowViewKnightProfile = true;

	[SerializeField]
	public int m_NumRows = 9;

	private List<GameObject> m_leaderboardEntries = new List<GameObject>();

	/// <summary>
	/// Deactivated rows kept for reuse, so refreshing does not create new objects each time.
	/// </summary>
	private List<GameObject> m_unusedLeaderboardEntries = new List<GameObject>();

	private LeaderboardView m_selectedView = LeaderboardView.MyScore;

	private string m_currentPartitionKey = string.Empty;

	private string m_currentPartitionName = string.Empty;

	private string m_currentLeaderboard = string.Empty;

	public void Awake()
	{
		// The template stays hidden and is only cloned.
		m_leaderboardEntry.SetActive(false);
	}

	private void OnEnable()
	{
		SceneUtil.ForciblyRefreshTextMeshProRecursive(base.transform);
	}

	public void Update()
	{
		// Alpha rises three units per second, so a 0.1s frame adds 0.3 and a full fade takes about
		// a third of a second.
		if (m_CanvasGroup.alpha < 1f && m_hasData)
		{
			m_CanvasGroup.alpha = Mathf.Clamp(m_CanvasGroup.alpha + RealTime.deltaTime * 3f, 0f, 1f);
		}
	}

	public void Reset()
	{
		HideErrorAndProgressInfo();
		ClearLeaderboardEntries();
		m_hasData = false;
		m_CanvasGroup.alpha = 0f;
	}

	public void Refresh(string lbID, string partitionName, string partitionKey, LeaderboardView newView = LeaderboardView.Default, bool requestDataNow = true)
	{
		m_knightProfileRequested = false;
		if (newView != LeaderboardView.Default)
		{
			m_selectedView = newView;
		}
		// m_selectedView has just been updated and is never Default, so the first test holds only
		// when newView is Default. A call with the default view therefore always clears the rows.
		if (newView != m_selectedView || partitionName != m_currentPartitionName || partitionKey != m_currentPartitionKey || m_currentLeaderboard != lbID || !m_hasData)
		{
			ClearLeaderboardEntries();
			m_hasData = false;
			m_noScorePosted = false;
		}
		HideErrorAndProgressInfo();
		SetTabBtnSelected(m_selectedView);
		m_currentPartitionName = partitionName;
		m_currentPartitionKey = partitionKey;
		m_currentLeaderboard = lbID;
		m_leaderboardEntry.SetActive(false);
		// Passing false only stores the new state. Data is fetched by a later request.
		if (requestDataNow)
		{
			BackEnd.GetInstance().RequestLeaderboardData(m_currentLeaderboard, m_currentPartitionName, m_currentPartitionKey, m_NumRows, m_selectedView, OnLeaderboardDataRecieved);
		}
	}

	/// <summary>
	/// Default re-requests the current view without clearing the rows. A different view clears them
	/// and requests. The same view does nothing.
	/// </summary>
	private void RefreshView(LeaderboardView newView = LeaderboardView.Default)
	{
		bool needsRequest = false;
		if (newView != LeaderboardView.Default)
		{
			if (m_selectedView != newView)
			{
				ClearLeaderboardEntries();
				m_hasData = false;
				m_noScorePosted = false;
				needsRequest = true;
			}
			m_selectedView = newView;
		}
		else
		{
			needsRequest = true;
		}
		if (needsRequest)
		{
			HideErrorAndProgressInfo();
			SetTabBtnSelected(m_selectedView);
			BackEnd.GetInstance().RequestLeaderboardData(m_currentLeaderboard, m_currentPartitionName, m_currentPartitionKey, m_NumRows, m_selectedView, OnLeaderboardDataRecieved);
		}
	}

	private void HideErrorAndProgressInfo()
	{
		m_NoDataMessage.gameObject.SetActive(false);
	}

	/// <summary>
	/// An empty MyScore result gets the "no score yet" text. Any other empty result gets the
	/// generic no-data text.
	/// </summary>
	private void ShowNoDataMessage()
	{
		if (m_noScorePosted)
		{
			m_NoDataMessage.text = GameText.Get("STR_LB_NOSCOREYET");
			m_NoDataMessage.gameObject.SetActive(true);
		}
		else if (!m_hasData)
		{
			m_NoDataMessage.text = GameText.Get("STR_LB_NODATA");
			m_NoDataMessage.gameObject.SetActive(true);
		}
	}

	public void OnLeaderboardDataRecieved(List<LeaderboardUser> lbEntries)
	{
		HideErrorAndProgressInfo();
		ClearLeaderboardEntries();
		// localPlayerRow holds the index of the local player's row, and -1 if there is none.
		int localPlayerRow = -1;
		int rowCount = 0;
		foreach (LeaderboardUser lbEntry in lbEntries)
		{
			// Rows are created in list order, so the grid shows them in the order the data
			// arrives.
			CreateLeaderboardEntry(lbEntry);
			if (lbEntry.bIsLocalPlayer)
			{
				localPlayerRow = rowCount;
			}
			rowCount++;
		}
		m_ScrollRect.StopMovement();
		RectTransform gridRect = m_Grid.GetComponent<RectTransform>();
		Vector2 sizeDelta = gridRect.sizeDelta;
		// The grid height is set to fit exactly rowCount rows so the scroll range matches the content.
		sizeDelta.y = m_Grid.cellSize.y * rowCount;
		gridRect.sizeDelta = sizeDelta;
		// The Global view always opens at the top. Other views scroll to the local player's row
		// when it is not already the first.
		if (localPlayerRow > 0 && m_selectedView != LeaderboardView.Global)
		{
			FocusOnRow(localPlayerRow);
		}
		else if (rowCount > 0)
		{
			FocusOnRow(0);
		}
		m_hasData = (lbEntries.Count > 0);
		m_noScorePosted = false;
		if (lbEntries.Count == 0)
		{
			if (m_selectedView == LeaderboardView.MyScore)
			{
				m_noScorePosted = true;
			}
			ShowNoDataMessage();
		}
		// Starting from zero lets Update fade the rows in, but only when m_hasData is true.
		m_CanvasGroup.alpha = 0f;
	}

	private void FocusOnRow(int row)
	{
		RectTransform gridRect = m_Grid.GetComponent<RectTransform>();
		float viewHeight = m_ScrollRect.GetComponent<RectTransform>().sizeDelta.y;
		Vector2 anchoredPosition = gridRect.anchoredPosition;
		// Example: view 500, cell 50, row 4 gives offset 200 and target 400. Row 10 gives 700,
		// which 20 rows (grid 1000) clamp to 500.
		float centreOffset = viewHeight * 0.5f - m_Grid.cellSize.y;
		// Max(0, …) keeps the bound valid when the content is shorter than the view, which pins
		// the grid at 0.
		float targetY = Mathf.Clamp(m_Grid.cellSize.y * row + centreOffset, 0f, Mathf.Max(0f, gridRect.sizeDelta.y - viewHeight));
		anchoredPosition.y = targetY;
		gridRect.anchoredPosition = anchoredPosition;
	}

	private void CreateLeaderboardEntry(LeaderboardUser lbUser)
	{
		GameObject entryObject = null;
		if (m_unusedLeaderboardEntries.Count > 0)
		{
			// Takes the last pooled row, so removing it does not shift the list.
			entryObject = m_unusedLeaderboardEntries[m_unusedLeaderboardEntries.Count - 1];
			m_unusedLeaderboardEntries.Remove(entryObject);
		}
		else
		{
			entryObject = (UnityEngine.Object.Instantiate(m_leaderboardEntry) as GameObject);
		}
		if (m_leaderboardEntryParent != null)
		{
			// Passing false keeps the row's local layout values instead of its world position.
			entryObject.transform.SetParent(m_leaderboardEntryParent, false);
		}
		else
		{
			entryObject.transform.SetParent(base.transform, false);
		}
		LeaderboardEntry entry = entryObject.GetComponent<LeaderboardEntry>();
		entry.Init(lbUser.iScore, lbUser.strDisplayName, lbUser.iRank, lbUser.texAvatar, lbUser.bIsLocalPlayer, lbUser.iLevel, lbUser.iGearRating, lbUser.strUID, m_allowViewKnightProfile);
		entryObject.SetActive(true);
		m_leaderboardEntries.Add(entryObject);
	}

	private void ClearLeaderboardEntries()
	{
		// Rows are deactivated and moved to the pool rather than destroyed.
		foreach (GameObject leaderboardEntry in m_leaderboardEntries)
		{
			leaderboardEntry.SetActive(false);
			m_unusedLeaderboardEntries.Add(leaderboardEntry);
		}
		m_leaderboardEntries.Clear();
		m_CanvasGroup.alpha = 0f;
		m_hasData = false;
	}

	public void SwitchView(string strView)
	{
		// Strings other than these three are ignored.
		if (strView == "Global")
		{
			RefreshView(LeaderboardView.Global);
		}
		else if (strView == "Friends")
		{
			RefreshView(LeaderboardView.Friends);
		}
		else if (strView == "MyScore")
		{
			RefreshView(LeaderboardView.MyScore);
		}
	}

	private void SetTabBtnSelected(LeaderboardView activeView)
	{
		// The tab buttons must be ordered MyScore, Friends, Global. An array shorter than three
		// throws IndexOutOfRangeException.
		m_viewTabButtons[0].SetSelected(activeView == LeaderboardView.MyScore);
		m_viewTabButtons[1].SetSelected(activeView == LeaderboardView.Friends);
		m_viewTabButtons[2].SetSelected(activeView == LeaderboardView.Global);
	}

	public void OnEntryTapped(string playerId)
	{
		if (m_allowViewKnightProfile)
		{
			// Clearing first keeps the poll from acting on a previously downloaded profile.
			BackEnd.GetInstance().ClearDownloadedKnightProfile();
			BackEnd.GetInstance().RequestKnightProfile(playerId);
			m_knightProfileRequested = true;
		}
	}

	/// <summary>
	/// States other than Success or Failure leave the flag set, so the next call checks again.
	/// </summary>
	public void ProcessKnightProfileRequests()
	{
		if (m_knightProfileRequested)
		{
			KnightProfileState downloadedKnightProfileState = BackEnd.GetInstance().GetDownloadedKnightProfileState();
			if (downloadedKnightProfileState == KnightProfileState.Success)
			{
				UIScreen_KnightProfile.SetKnightProfile(BackEnd.GetInstance().GetDownloadedKnightProfile());
				UIActions.GetInstance().GoToScreen("KnightProfile");
				m_knightProfileRequested = false;
				BackEnd.GetInstance().ClearDownloadedKnightProfile();
			}
			if (downloadedKnightProfileState == KnightProfileState.Failure)
			{
				UIActions.GetInstance().RequestDialog(m_profileErrorDialogDef);
				m_knightProfileRequested = false;
				BackEnd.GetInstance().ClearDownloadedKnightProfile();
			}
		}
	}
}
