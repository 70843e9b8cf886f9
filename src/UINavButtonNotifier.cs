/*
 * Shows a count badge over a nav button, with spinning spikes and a pulsing glow. SetState stores
 * enabled, count and colour variant, rewriting the label and glow sprite only when they change.
 * LateUpdate shows the badge root when enabled, the button is interactable and the count is
 * positive, hides it when disabled or the button is not interactable, and animates it while shown.
 * Awake caches transforms, so every referenced object must be assigned.
 */
using UnityEngine;

public class UINavButtonNotifier : MonoBehaviour
{
    public PTUIScreenButton m_button;
    public GameObject m_root;
    public PTTextMeshPro m_label;
    public UnityEngine.UI.Image m_glow;
    public Sprite m_glowNormal;
    public Sprite m_glowAlt;
    public GameObject m_spikes1;
    public GameObject m_spikes2;

    protected bool m_enabled;
    protected bool m_altColor;
    /// <summary>
    /// Starts at -1 so the first SetState always writes the label.
    /// </summary>
    protected int m_count = -1;
    protected float m_spikeSpin;

    private Transform m_transform;
    private Transform m_button_trans;
    private Transform m_glow_trans;
    private Transform m_spikes1_trans;
    private Transform m_spikes2_trans;

    private UINavButton m_navButton;

    public void SetState(bool enabled, int count = 1, bool altColor = false)
    {
        m_enabled = enabled;
        if (m_count != count)
        {
            m_count = count;
            m_label.text = m_count.ToString();
        }

        if (altColor != m_altColor)
        {
            m_altColor = altColor;
            m_glow.sprite = altColor ? m_glowAlt : m_glowNormal;
        }
    }

    private void Awake()
    {
        m_transform = transform;
        m_button_trans = m_button.transform;
        m_spikes1_trans = m_spikes1.transform;
        m_spikes2_trans = m_spikes2.transform;
        m_glow_trans = m_glow.transform;

        m_navButton = m_button.gameObject.GetComponent<UINavButton>();
    }

    public UINavButton GetNavButton()
    {
        return m_navButton;
    }

    private void LateUpdate()
    {
        m_spikeSpin += RealTime.deltaTime;

        if (m_root.activeSelf)
        {
            m_transform.localScale = m_button_trans.localScale;

            // A count of zero stops the badge appearing but does not hide one already shown.
            if (!m_enabled || !m_button.IsInteractable())
            {
                m_root.SetActive(false);
            }

            // The two spike layers turn opposite ways, at 40 and 20 degrees per second of
            // RealTime.
            m_spikes1_trans.localRotation = Quaternion.Euler(0f, 0f, m_spikeSpin * 40f);
            m_spikes2_trans.localRotation = Quaternion.Euler(0f, 0f, -m_spikeSpin * 20f);

            // Scale is 0.95 + 0.05·sin(6t), swinging between 0.9 and 1.0.
            m_glow_trans.localScale = Vector3.one * (1f + (-0.05f + Mathf.Sin(m_spikeSpin * 6f) * 0.05f));
        }
        else if (m_enabled && m_button.IsInteractable() && m_count > 0)
        {
            m_root.SetActive(true);
        }
    }
}
