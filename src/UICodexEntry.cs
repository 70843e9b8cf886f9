/*
 * Shows one codex entry as a list row. SetUp fills the localized title, narrows the background by
 * indent level and shows a new marker for unseen entries. Select marks the entry seen and toggles
 * an open flag, which IsOpen reports and SetClosed clears. The text and image getters read the
 * bound entry, so SetUp must run first.
 */
using UnityEngine;

public class UICodexEntry : MonoBehaviour
{
    [SerializeField]
    private PTTextMeshPro m_text;
    [SerializeField]
    private GameObject m_backgroundRect;
    [SerializeField]
    private GameObject m_newMarker;

    public CodexEntry m_entry;
    bool m_open;

    public void SetUp( CodexEntry entry, int indentLevel, int index )
    {
        m_entry = entry;
        // Stored one-based, so the first row (index 0) records 1.
        entry.UIEntryIndex = index + 1;
        m_text.text = PTText.Get("TextBlock_Codex", entry.StringID );

        RectTransform rectTransform = m_backgroundRect.GetComponent<RectTransform>();
        Vector2 sizeDelta = rectTransform.sizeDelta;
        // Each indent level takes 50 units off a 430-wide row; indent 2 gives 330.
        sizeDelta.x = 430 - (indentLevel * 50);
        rectTransform.sizeDelta = sizeDelta;

        m_newMarker.SetActive( !m_entry.Seen );

        m_open = false;
    }

    public string GetTextContent() { return m_entry.TextContent; }
    public string GetImageContent() { return m_entry.ImageContent; }

    public void Select()
    {
        m_entry.Seen = true;
        m_newMarker.SetActive( false );
        m_open = !m_open;
    }

    public void SetClosed()
    {
        m_open = false;
    }

    public bool IsOpen() { return m_open; }
}
