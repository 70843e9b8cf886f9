/*
 * A list row for an emblem or pattern texture entry. Init looks up the unlock definition and runs
 * base.Init, which triggers Refresh, then loads the thumbnail chosen by m_thumbSource. Refresh
 * sets the frame sprite, derives m_locked, and picks a lock sprite for cannot-afford,
 * hard-currency or soft-currency items. It darkens and greys the row only when the player cannot
 * afford it. GetUnlockString returns null when unlocked, so the list label shows only the name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICustomisationTexture : UICustomisationListEntry
{
    public enum ThumbnailSource
    {
        Emblems,
        Patterns
    }

    public RawImage m_thumb;

    public Image m_frame;
    public Image m_lock;
	public Image m_lockDarkeningQuad;

    public TextMeshProUGUI m_nameLabel;

    public Sprite m_defSprite;
    public Sprite m_selSprite;

	public Sprite m_lockSpriteNormal;
	public Sprite m_lockSpriteSoftCurr;
	public Sprite m_lockSpriteHardCurr;

    public GameObject m_newUnlock;

    public ThumbnailSource m_thumbSource;

    private WargearTextureListEntry m_data;

    private UnlockDef m_unlockDef;

    public override void Init(object srcData, int listIdx, bool selected)
    {
        // srcData must be a WargearTextureListEntry: as yields null otherwise, and the next line
        // reads m_data.m_unlockId.
        m_data = srcData as WargearTextureListEntry;

        m_unlockDef = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(m_data.m_unlockId);

        // m_unlockDef is already set because Refresh reads it, and the thumbnail loads after
        // Refresh has run.
        base.Init(srcData, listIdx, selected);

        if (m_thumbSource == ThumbnailSource.Emblems)
        {
            m_thumb.texture = WargearDatabase.GetInstance().LoadEmblemThumbnail(m_data);
        }
        else
        {
            m_thumb.texture = WargearDatabase.GetInstance().LoadPatternThumbnail(m_data);
        }
    }

    public override object GetData()
    {
        return m_data;
    }

    public override string GetName()
    {
        return GameText.Get(m_data.m_name);
    }

	public override string GetUnlockString()
	{
        UnlockState state = m_unlockDef.GetUnlockState();

        if (state == UnlockState.Unlocked)
        {
            return null;
        }

		return m_unlockDef.GetLockedText();
	}

    public override void Refresh()
    {
        m_frame.sprite = m_selected ? m_selSprite : m_defSprite;
        
        UnlockState state = m_unlockDef.GetUnlockState();

        if (state == UnlockState.Unlocked)
        {
            m_locked = false;
            }
            else
            {
            m_locked = true;
            }

        if (m_locked == false)
        {
            m_lock.gameObject.SetActive(false);
            m_lockDarkeningQuad.gameObject.SetActive(false);
            m_frame.color = Color.white;
        }
        else
        {
			m_lock.gameObject.SetActive(true);

            // Items the player can't afford get the darkening quad, a grey frame and the plain
            // lock sprite.
            if (state == UnlockState.Locked_Cannot_Afford)
            {
                m_lockDarkeningQuad.gameObject.SetActive(true);
                m_frame.color = Color.gray;
				m_lock.sprite = m_lockSpriteNormal;
            }
            else
            {
                m_lockDarkeningQuad.gameObject.SetActive(false);
                m_frame.color = Color.white;

                // Any positive hard-currency price picks the hard-currency lock: m_hardCurrency 5
                // gives the hard sprite and 0 gives the soft one.
                if(m_unlockDef.m_hardCurrency > 0)
                {
					m_lock.sprite = m_lockSpriteHardCurr;
                }
                else
                {
					m_lock.sprite = m_lockSpriteSoftCurr;
                }
            }

            // A selected locked row always gets a white frame, overriding the grey set for
            // Locked_Cannot_Afford.
            if (m_selected == true)
            {
                m_frame.color = Color.white;
            }
      }

		// The badge follows the unlock definition's unseen flag on every Refresh.
		if (m_unlockDef.GetUnseen())
		{
			m_newUnlock.SetActive(true);
		}
		else
		{
			m_newUnlock.SetActive(false);
		}
	}
}
