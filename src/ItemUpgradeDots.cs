/*
 * Shows a row of dot images that mark upgrade progress. Awake caches each dot's first child as its
 * highlight object. SetUp shows the first numDots dots, gives the first numSwitchedOn the "on"
 * sprite, lights the glow child on the last numGlowing of those, and hides the rest, or hides the
 * whole row for fewer than two dots. ShowHighlights and HideAllHighlights toggle the cached
 * children over an inclusive index range.
 */
using UnityEngine.UI;
using UnityEngine;

public class ItemUpgradeDots : MonoBehaviour
{
    [SerializeField]
    private Image[] m_dots;
    
    [SerializeField]
    private Sprite[] m_stateSprites;

    private GameObject[] m_highlights;

    void Awake()
    {
        // Dots without children leave a null entry, which both highlight methods skip.
        m_highlights = new GameObject[m_dots.Length];

        for (int iterDots = 0; iterDots < m_dots.Length; iterDots++)
        {
            if (m_dots[iterDots].transform.childCount > 0)
            {
                GameObject child = m_dots[iterDots].transform.GetChild(0).gameObject;
                m_highlights[iterDots] = child;
            }
        }
    }

    /// <summary>
    /// numDots must not exceed m_dots.Length. m_stateSprites index 0 is the off sprite and index 1
    /// the on sprite.
    /// </summary>
    public void SetUp(int numDots, int numSwitchedOn, int numGlowing = 0)
    {
        const int kMinDotsBeforeShowingRow = 1;
        const int kMaxDots = 5;

		// With 0 or 1 dots, or no dot images, the whole row is hidden.
		if (m_dots.Length > 0 && numDots > kMinDotsBeforeShowingRow)
        {
            gameObject.SetActive(true);

            int iterDots = 0;
            
            for (; iterDots < numDots; iterDots++)
            {
                m_dots[iterDots].gameObject.SetActive(true);
                
                bool showAsGlowing = false;

                if (iterDots < numSwitchedOn)
                {
                    m_dots[iterDots].sprite = m_stateSprites[1];
                    // Example: numSwitchedOn 5 and numGlowing 3 make indices 2, 3 and 4 glow. The
                    // default numGlowing of 0 sets the threshold at numSwitchedOn, so no dot
                    // glows.
                    showAsGlowing = iterDots >= (numSwitchedOn - numGlowing);
                }
                else
                {
                    m_dots[iterDots].sprite = m_stateSprites[0];
                }

                GameObject glowingChild = null;

                if (m_dots[iterDots].transform.childCount > 0)
                {
                    glowingChild = m_dots[iterDots].transform.GetChild(0).gameObject;
                }

                if (glowingChild != null)
                {
                    glowingChild.SetActive(showAsGlowing);
                }
            }

            // Hides every unused dot in m_dots.
            for (; iterDots < m_dots.Length; iterDots++)
            {
                m_dots[iterDots].gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void HideAllHighlights()
    {
        for (int iterDots = 0; iterDots < m_highlights.Length; iterDots++)
        {
            GameObject highlights = m_highlights[iterDots];
            if (highlights != null)
            {
                highlights.SetActive(false);
            }
        }
    }

    public void ShowHighlights(int firstHighlightedDot, int lastHighlightedDot)
    {
        for (int iterDots = 0; iterDots < m_highlights.Length; iterDots++)
        {
            GameObject highlights = m_highlights[iterDots];
            if (highlights != null)
            {
                // The range is inclusive: first 1 and last 2 highlight dots 1 and 2. A first index
                // greater than the last hides every highlight.
                highlights.SetActive(iterDots >= firstHighlightedDot && iterDots <= lastHighlightedDot);
            }
        }
    }
}
