/*
 * Tab bar where button i is paired with content object i. Selecting a tab shows only its content,
 * sets every button's colours and sprite for selected or not, and then raises m_OnSelectionChanged
 * with the new index unless told not to. Setup is lazy, so SelectTab may run before Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UITabButtons : MonoBehaviour
{
	[Serializable]
	public class SelectEvent : UnityEvent<int>
	{
	}

	// Properties

	public PTUIScreenButton[] m_tabs;
	public GameObject[]       m_tabContents;

	public Color              m_unselectedText;
	public Color              m_unselectedImage;
	public Color              m_selectedText;
	public Color              m_selectedImage;

	public Sprite			  m_deselectedButtonSprite;
	public Sprite			  m_selectedButtonSprite;

	// Events

	public UITabButtons.SelectEvent m_OnSelectionChanged = new SelectEvent();

	// Private members

	private int    m_selectedTab = 0;
	private int	   m_prevTab = 0;
	private bool   m_initialised = false;

#region Public functions

	public void Awake()
	{
		InitIfNeeded();
	}

	public void InitIfNeeded()
	{
		if (!m_initialised)
		{
			m_initialised = true;

			m_prevTab = 0;
			m_selectedTab = 0;

			RefreshSelectedTab();
		}
	}

	public void SelectTab( int tab )
	{
		InitIfNeeded();
		SelectTab( tab, true );
	}

	public void SelectTab( int tab, bool invokeEvent )
	{
		InitIfNeeded();

		// Reselecting the current tab does nothing and raises no event.
		if ( tab != m_selectedTab )
		{
			m_prevTab = m_selectedTab;
			m_selectedTab = tab;

			RefreshSelectedTab();
            
			if ( invokeEvent )
			{
				m_OnSelectionChanged.Invoke( tab );
			}
		}
	}

#endregion

#region Private functions

	private void RefreshSelectedTab()
	{
		// An index with no matching entry leaves every content hidden and every button unselected;
		// null contents are skipped.
		for ( int iContent = 0; iContent < m_tabContents.Length; ++iContent )
		{
			bool bContent = (iContent == m_selectedTab);

			if ( m_tabContents[iContent] != null )
			{
				m_tabContents[iContent].SetActive( bContent );
			}
		}

		for ( int i = 0; i < m_tabs.Length; ++i )
		{
			bool sel = (i == m_selectedTab);

			TMPro.TextMeshProUGUI textLabel = m_tabs[i].m_textLabel;

			if ( textLabel != null )
			{
				textLabel.color = (sel) ? m_selectedText : m_unselectedText;
			}

			// The button's own Image, if any, carries the selected colour and sprite.
			Image imageLabel = m_tabs[i].GetComponent<Image>();

			if ( imageLabel != null )
			{
				imageLabel.color = (sel) ? m_selectedImage : m_unselectedImage;
				imageLabel.sprite = (sel) ? m_selectedButtonSprite : m_deselectedButtonSprite;
			}
		}
	}

	/// <summary>
	/// Switches the visible content only; the selected index and the button looks stay as they are.
	/// </summary>
	public void ShowPage( int page )
	{
		for ( int iContent = 0; iContent < m_tabContents.Length; ++iContent )
		{
			bool bContent = (iContent == page);

			if ( m_tabContents[iContent] != null )
			{
				m_tabContents[iContent].SetActive( bContent );
			}
		}
	}

	public void SetButtonInteractable( int button, bool enabled )
	{
		m_tabs[button].SetInteractable( enabled );
	}

    public int GetSelectedTabIndex()
    {
        return m_selectedTab;
    }

#endregion
}
