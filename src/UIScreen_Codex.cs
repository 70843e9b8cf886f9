/*
 * Builds a collapsible tree of unlocked codex entries as clones of a template under one grid
 * parent, and shows the selected entry's picture and text in a scrolling panel. Enter loads the
 * text block, builds the rows depth first and selects the first row. Exit destroys the clones and
 * unloads the block, so Enter and Exit must alternate. Selecting a row shows or hides its
 * descendants through the data's Open flags, then resizes the grid parent to the number of visible
 * rows so the list scrolls over exactly that height.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_Codex : UIScreenBase_Map
{
    // ----------------------------------------------
    // A == PRIVATE MEMBER FIELDS
    // ----------------------------------------------

    [SerializeField]
    private PTTextMeshPro m_progressText;

    [SerializeField]
    private Image m_progressBar;

    [SerializeField]
    private PTTextMeshPro m_contentText;

    [SerializeField]
    private RawImage m_contentImage;

    [SerializeField]
    private ScrollRect m_scrollRect;

    [SerializeField]
    private GameObject m_codexEntryTemplate;

    [SerializeField]
    private GameObject m_codexEntryParent;

    /// <summary>
    /// Depth of the entry being added during the build; Enter sets it to -1 so the first call's
    /// increment gives top-level entries level 0.
    /// </summary>
    private int  m_indentationLevel;

    /// <summary>
    /// Row last shown in the content panel; SelectEntry compares against it to skip reloading
    /// content when the same row is selected again.
    /// </summary>
    private UICodexEntry m_currentEntry;

    private CodexData  m_codexData;

    /// <summary>
    /// Running position handed to each new row in build order, shared across recursion levels so
    /// numbering is continuous through the whole tree.
    /// </summary>
    private int m_indexCounter;

    //For scrolling the codex
    private float m_heightOfEntry;

    /// <summary>
    /// Loads the codex data only once per component; later Enter calls reuse the same object,
    /// including its Open flags.
    /// </summary>
    private void Awake()
    {
        if (m_codexData == null)
            m_codexData = (CodexData)PTXmlResources.Instance.Get("CodexData");
    }

    public override void Enter()
    {
        PTXmlResourceContainer.Load("TextBlock_Codex");

        base.Enter();

        // Refreshes unlock state before building, since the build skips locked entries and the
        // progress counts read the same data.
        m_codexData.UpdateUnlocking();

        m_indentationLevel = -1;
        m_indexCounter = 0;
        AddCodexEntriesRecursive(m_codexData.CodexEntryList);

        var gridLayoutGroup = m_codexEntryParent.GetComponent<GridLayoutGroup>();
        // Every row takes one grid cell, so the cell height is the per-row height used later to
        // size the scroll content.
        m_heightOfEntry = gridLayoutGroup.cellSize.y;

        // hide template (template still alive, just hidden)
        m_codexEntryTemplate.SetActive(false);

        var numUnlocked = m_codexData.GetNumUnlocked();
        var numEntries = m_codexData.GetNumEntries();
        // Example: 6 unlocked out of 24 entries fills the bar to 0.25.
        m_progressBar.fillAmount = (float)numUnlocked / (float)numEntries;
        m_progressText.text = string.Format(GameText.Get("STR_PROGRESS_X_OF_Y"), numUnlocked, numEntries);

        // the selected entry is the root entry (index 0)
        var t = m_codexEntryParent.gameObject.transform.GetChild(1);
        // Child 0 is expected to be the template, which stays under the same parent, so the first
        // clone built (build index 0) sits at child 1. Selection passes false, so no rows are
        // shown or hidden beyond what the build set up.
        if (t != null)
        {
            var rootCodexEntry = t.gameObject;
            var uiRootEntry = rootCodexEntry.GetComponent<UICodexEntry>();
            SelectEntry(uiRootEntry, false);
            uiRootEntry.SetClosed();
        }
    }

    /// <summary>
    /// Walks the list depth first: each unlocked entry gets a clone, then its children are built
    /// before the next sibling. Example: root A with children B and C, where B has child D, gives
    /// build indices A 0, B 1, D 2, C 3 and levels 0, 1, 2, 1. Locked entries are skipped with
    /// their whole subtree. Only level-0 rows stay active; deeper rows start hidden until a parent
    /// is opened.
    /// </summary>
    private void AddCodexEntriesRecursive(List<CodexEntry> codexEntries)
    {
        m_indentationLevel++;

        for (int i = 0; i < codexEntries.Count; i++)
        {
            if (codexEntries[i].Unlocked)
            {
                var entryObject = (GameObject)Instantiate(m_codexEntryTemplate);
                // Passing false keeps the clone's local layout values instead of its world
                // position, so the grid can place it.
                entryObject.transform.SetParent(m_codexEntryParent.transform, false);
                var uiCodexEntry = entryObject.GetComponent<UICodexEntry>();
                uiCodexEntry.SetUp(codexEntries[i], m_indentationLevel, m_indexCounter);
                m_indexCounter++;

                // recurse into deeper entries
                if (codexEntries[i].CodexEntryList != null)
                    AddCodexEntriesRecursive(codexEntries[i].CodexEntryList);

                entryObject.SetActive(m_indentationLevel == 0);
            }
        }

        // Restores the depth for the caller's remaining siblings.
        m_indentationLevel--;
    }

    /// <summary>
    /// Destroys every child except the template. Destroy takes effect at the end of the frame, so
    /// the child count read here does not change during the loop.
    /// </summary>
    public override void Exit()
    {
        int childs = m_codexEntryParent.transform.childCount;
        for (int i = childs - 1; i >= 0; i--)
        {
            var child = m_codexEntryParent.transform.GetChild(i).gameObject;
            if (child != m_codexEntryTemplate.gameObject)
            {
                GameObject.Destroy(child);
            }
        }

        // Undoes the hide done in Enter, leaving the template as it was before the screen opened.
        m_codexEntryTemplate.SetActive(true);

        PTText.UnregisterBlockAndUnload("TextBlock_Codex");

        base.Exit();
    }

    // ----------------------------------------------
    // B == PUBLIC METHODS
    // ----------------------------------------------

    public void EntryPressed(UICodexEntry entry)
    {
        SelectEntry(entry, true);
    }

    /// <summary>
    /// Always presses the row. Content, the scroll reset and the codex quest event happen only when
    /// the row differs from the one already shown. With recurse set, the row's current open state
    /// decides whether its descendants are shown or hidden, and that state is stored on the data
    /// entry so a later opening of an ancestor restores it. The list height is recalculated in
    /// every case.
    /// </summary>
    public void SelectEntry(UICodexEntry entry, bool recurse)
    { 
        // Make the button pressed
        entry.Select();
        if (entry != m_currentEntry)
        {
            // Update the codex entry display window
            m_currentEntry = entry;
            var imageContent = entry.GetImageContent();
            if (imageContent != null)
            {
                // Loaded by resource path; the image rect is then sized to the texture's own pixel
                // size, so a 256×128 texture shows at 256 by 128 units.
                var tex = Resources.Load<Texture2D>(imageContent);
                m_contentImage.texture = tex;
                var rt = m_contentImage.GetComponent<RectTransform>();
                var size = rt.sizeDelta;
                size.x = tex.width;
                size.y = tex.height;
                rt.sizeDelta = size;
            }
            else
            {
                m_contentImage.texture = null;
            }
            m_contentImage.enabled = m_contentImage.texture != null;
            var textContent = entry.GetTextContent();
            if (textContent != null)
            {
                m_contentText.text = PTText.Get("TextBlock_Codex", textContent);
                // The text wraps around the image, with a 50 margin beside it and 20 below. With no
                // image there is no indent.
                var contentTex = m_contentImage.texture;
                // Example: a 256×128 image makes the text indent up to 306 across and 148 down.
                m_contentText.SetIndentUntil(contentTex != null ? contentTex.width + 50f : 0f, contentTex != null ? contentTex.height + 20f : 0f);
                m_contentText.ForceMeshUpdate();
                // ForceMeshUpdate above makes bounds reflect the new text. The height is twice the
                // half-height plus 50 of padding, so extents.y of 200 gives a box height of 450.
                var height = m_contentText.bounds.extents.y * 2f + 50f;

                // ensure all text can be seen by setting the text size correctly
                var rt = m_contentText.gameObject.GetComponent<RectTransform>();
                var size = rt.sizeDelta;
                size.y = height;
                rt.sizeDelta = size;
            }

            m_scrollRect.StopMovement();
            // A value of 1 is the top of the scroll range, so each new entry starts scrolled to
            // its beginning.
            m_scrollRect.verticalNormalizedPosition = 1f;

            // Reported on every change of displayed entry, including the first row selected by
            // Enter.
            GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.LearnCodex, entry.m_entry.StringID);
        }

        if (recurse)
        {
            if (entry.IsOpen())
            {
                RecursivelyOpen(entry.m_entry.CodexEntryList);
                entry.m_entry.Open = true;
            }
            else
            {
                RecursivelyClose(entry.m_entry.CodexEntryList);
                entry.m_entry.Open = false;
            }
        }

        UpdateEntriesScrollHeight();
    }


    /// <summary>
    /// Shows each unlocked entry's row, found by using UIEntryIndex as its child position under the
    /// grid parent. It descends only into entries whose Open flag is set, so subtrees that were
    /// collapsed stay hidden.
    /// </summary>
    public void RecursivelyOpen(List<CodexEntry> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].Unlocked)
                continue;
            var indx = list[i].UIEntryIndex;
            m_codexEntryParent.gameObject.transform.GetChild(indx).gameObject.SetActive(true);

            if (list[i].Open)
            {
                RecursivelyOpen(list[i].CodexEntryList);
            }
        }
    }

    /// <summary>
    /// Hides each unlocked entry's row. It descends only where Open is set, because rows under a
    /// closed entry were already hidden when that entry closed.
    /// </summary>
    public void RecursivelyClose(List<CodexEntry> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].Unlocked)
                continue;
            var indx = list[i].UIEntryIndex;
            m_codexEntryParent.gameObject.transform.GetChild(indx).gameObject.SetActive(false);

            if (list[i].Open)
            {
                RecursivelyClose(list[i].CodexEntryList);
            }
        }
    }

    /// <summary>
    /// Counts active rows, including the template if it is active, and makes the parent exactly
    /// that many cells tall. Example: 5 visible rows at a cell height of 80 give 400.
    /// </summary>
    private void UpdateEntriesScrollHeight() 
    {
        var parentTransform = m_codexEntryParent.gameObject.transform;
        var childCount = parentTransform.childCount;
        int numActive = 0;

        for(int i=0; i<childCount; i++) 
        {
            if (parentTransform.GetChild(i).gameObject.activeSelf) 
                numActive++;
        }

        var parentRect = m_codexEntryParent.GetComponent<RectTransform>();
        var size = parentRect.sizeDelta;
        size.y = m_heightOfEntry * numActive;
        parentRect.sizeDelta = size;
    }

}
