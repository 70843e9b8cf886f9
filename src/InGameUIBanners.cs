/*
 * Shows a success or failure banner whose colour and localized text come from the chosen mode. Its
 * visibility follows the screen manager: Update tweens the banner in while the current screen uses
 * banners, and tweens it out as soon as a next screen that doesn't use them is pending. Only
 * changes of state start a tween; SetActive drives every tweener in the array together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InGameUIBanners : MonoBehaviour
{
    public enum BannerMode
    {
        Off = 0,
        Success,
        Failure
    };

    public GameObject m_root;
    public TextMeshProUGUI[] m_labels;
    public Image[] m_images;
    public PTTweener[] m_tweeners;

    public Color m_successColor;
    public string m_successTextID;
    public Color m_failureColor;
    public string m_failureTextID;

    private bool m_active;
    private BannerMode m_mode;

    private static InGameUIBanners s_instance;

    public InGameUIBanners() : base() { s_instance = this; }

    public static InGameUIBanners GetInstance()
    {
        return s_instance;
    }

    private void Awake()
    {
        // Starts hidden with no animation, so the banner never flashes on load.
        SetActive(false, true);
    }

    public void SetBannerMode(BannerMode mode)
    {
        m_mode = mode;
        switch (m_mode)
        {
            case BannerMode.Off:
                m_root.SetActive(false);
                break;
            case BannerMode.Success:
            case BannerMode.Failure:
                m_root.SetActive(true);

                // Success and Failure share one path; this flag picks the colour and text ID for
                // every image and label.
                bool success = m_mode == BannerMode.Success;

                for (int i = 0; i < m_images.Length; i++)
                {
                    m_images[i].color = success ? m_successColor : m_failureColor;
                }

                for (int i = 0; i < m_labels.Length; i++)
                {
                    m_labels[i].text = GameText.Get(success ? m_successTextID : m_failureTextID);
                }
                break;
        }
        // Resets to hidden at once, so the next Update sees a change and tweens the banner in if
        // the current screen uses banners.
        m_active = false;
        SetActive(m_active, true);
    }

    private void Update()
    {
        UIScreen currScreen = PTUIScreenManager.GetInstance().GetCurrentScreen() as UIScreen;
        UIScreen nextScreen = PTUIScreenManager.GetInstance().GetNextScreen() as UIScreen;

        bool active = false;
        if ((currScreen != null) && currScreen.UsesBanners())
        {
            active = true;
        }
        // A pending transition to a screen without banners overrides the current screen, so the
        // banner starts hiding before the switch finishes.
        if ((nextScreen != null) && (nextScreen.UsesBanners() == false))
        {
            active = false;
        }

        if (active != m_active)
        {
            m_active = active;
            SetActive(m_active);
        }
    }

    /// <summary>
    /// With skipTween, showing jumps each tweener to its end state and hiding resets it; otherwise
    /// it animates.
    /// </summary>
    public void SetActive(bool active, bool skipTween = false)
    {
        for (int i = 0; i < m_tweeners.Length; i++)
        {
            PTTweener tweener = m_tweeners[i];
            if (active)
            {
                tweener.Play(true);
                if (skipTween)
                {
                    tweener.Skip();
                }
            }
            else
            {
                tweener.Play(false);
                if (skipTween)
                {
                    tweener.Reset();
                }
            }
        }
    }
}
