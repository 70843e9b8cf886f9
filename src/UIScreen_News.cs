/*
 * Pages through news scenes loaded from the NewsData resource, opening each scene's custom layout
 * and showing its action button only when the scene has an action. The previous and next buttons
 * are disabled at the ends of the list. Viewing a scene raises the stored NewsIndexRead to that
 * scene's Index when it is higher.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_News : UIFrontEndScreen
{
    [SerializeField]
    private PTUICustomLayoutGroup m_customLayoutContainer;

    [SerializeField]
    private Button m_nextButton;

    [SerializeField]
    private Button m_prevButton;

    private NewsData m_newsData;
    private int m_newsIndex;

    public override void Enter()
    {
        // Reloaded on every entry, and viewing always restarts at the first scene.
        m_newsData = (NewsData)PTXmlResources.Instance.Find("NewsData");

        m_newsIndex = 0;

        UpdateNewsScene();
    }

    public void NextButtonPressed()
    {
        if (m_newsIndex < m_newsData.NewsSceneList.Count - 1)
        {
            m_newsIndex++;
            UpdateNewsScene();
        }
       
    }

    public void PreviousButtonPressed()
    {
        if (m_newsIndex > 0)
        {
            m_newsIndex--;
            UpdateNewsScene();
        }
    }

    public void ActionButtonPressed()
    {
        NewsScene newsData = m_newsData.NewsSceneList[m_newsIndex];
        newsData.DoAction();
    }

    private void UpdateNewsScene()
    {
        if (m_newsData != null)
        {
            NewsScene newsData = m_newsData.NewsSceneList[m_newsIndex];
            m_customLayoutContainer.Open(newsData.CustomScene);
            // The current layout must be a PTUICustomLayoutWithButton, or the cast throws.
            PTUICustomLayoutWithButton layout = (PTUICustomLayoutWithButton)m_customLayoutContainer.GetCurrentLayout();
            ((PTUICustomLayoutWithButton)layout).SetButtonActive(newsData.Action != NewsAction.None, newsData.ButtonWidth);

            // Index 0 disables previous, and the last index disables next.
            if (m_newsIndex == 0)
            {
                m_prevButton.interactable = false;
                m_nextButton.interactable = true;
            }
            else if (m_newsIndex == m_newsData.NewsSceneList.Count - 1)
            {
                m_prevButton.interactable = true;
                m_nextButton.interactable = false;
            }
            else
            {
                m_prevButton.interactable = true;
                m_nextButton.interactable = true;
            }

            // The setting is only ever raised, so paging back to older scenes never lowers it.
            if(GameData.GetInstance().GetSettings().NewsIndexRead < newsData.Index)
            {
                GameData.GetInstance().GetSettings().NewsIndexRead = newsData.Index;
            }
        }
    }
}
