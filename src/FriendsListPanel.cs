/*
 * Fills a scrollable friends panel from the back end's friend list, sorted by level and then gear
 * rating, both highest first. Entry objects are cloned from a hidden template and pooled, so
 * repeated refreshes reuse them. Tapping an entry starts a knight profile download and sets a
 * pending flag. ProcessKnightProfileRequests must then be called repeatedly to poll the download.
 * It opens the profile screen on success or shows an error dialog on failure.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendsListPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject                  m_listEntryTemplate = null;

    [SerializeField]
    private Transform                   m_listEntryParent = null;

    [SerializeField]
    private PTUIDialogDefinition        m_profileErrorDialogDef = null;

    [SerializeField]
    private GameObject                  m_youHaveNoFriends = null;

    [SerializeField]
    private PTUIToolTip                 m_tapFriendToolTip = null;

    private List<FriendsListEntry>      m_listEntries = new List<FriendsListEntry>();
    private bool                        m_knightProfileRequested = false;


    public void                         Refresh()
    {
        m_listEntryTemplate.SetActive(false);
        List<BackEndFriend> friendsList = BackEnd.GetInstance().GetFriends().GetFriends();
        List<BackEndFriend> sortedFriendsList = new List<BackEndFriend>();
        // A list of one friend or none shows the empty-state object and builds no entries.
        m_youHaveNoFriends.SetActive(friendsList.Count < 2);
        // Every pooled entry is hidden first, so leftovers from a longer earlier list stay hidden.
        foreach(FriendsListEntry entry in m_listEntries)
        {
            entry.gameObject.SetActive(false);
        }

        if(friendsList.Count >= 2)
        {
            foreach(BackEndFriend e in friendsList)
                sortedFriendsList.Add(e);

            // Descending comparator: for levels 5 and 8, f2 minus f1 is 3, so level 8 sorts first;
            // equal levels fall back to gear rating.
            sortedFriendsList.Sort( (BackEndFriend f1, BackEndFriend f2) =>
                {
                    int result = f2.iLevel - f1.iLevel;
                    if(result != 0)
                        return result;

                    return f2.iGearRating - f1.iGearRating;
                });

            for(int i=0; i<sortedFriendsList.Count; ++i)
            {
                // The pool only grows; entries are never destroyed, just reused by index.
                if(i>=m_listEntries.Count)
                {
                    FriendsListEntry newEntry = (Instantiate(m_listEntryTemplate) as GameObject).GetComponent<FriendsListEntry>();
                    newEntry.transform.SetParent(m_listEntryParent, false);
                    m_listEntries.Add(newEntry);
                }
                m_listEntries[i].Init(sortedFriendsList[i], sortedFriendsList[i].bIsLocalPlayer, i);

                m_listEntries[i].gameObject.SetActive(true);
            }

            if(GameData.GetInstance().ShouldShowOneTimeToolTip("ViewKnight.TapAFriend"))
            {
                m_tapFriendToolTip.Show(true);
            }
        }
    }

    public void OnEntryTapped(string playerId)
    {
        // Clearing first keeps a stale earlier result from being read as this request's state.
        BackEnd.GetInstance().ClearDownloadedKnightProfile();
        BackEnd.GetInstance().RequestKnightProfile(playerId);

        m_knightProfileRequested = true;
    }

    public void ProcessKnightProfileRequests()
    {
        // While the state is neither Success nor Failure the flag stays set, so later calls keep
        // checking.
        if(m_knightProfileRequested)
        {
            KnightProfileState  knightProfileState = BackEnd.GetInstance().GetDownloadedKnightProfileState();
            if(knightProfileState == KnightProfileState.Success)
            {
                UIScreen_KnightProfile.SetKnightProfile(BackEnd.GetInstance().GetDownloadedKnightProfile());
                UIActions.GetInstance().GoToScreen("KnightProfile");
                m_knightProfileRequested = false;

                BackEnd.GetInstance().ClearDownloadedKnightProfile();
            }

            if(knightProfileState == KnightProfileState.Failure)
            {
                UIActions.GetInstance().RequestDialog(m_profileErrorDialogDef);
                m_knightProfileRequested = false;

                BackEnd.GetInstance().ClearDownloadedKnightProfile();
            }
        }
    }
}
