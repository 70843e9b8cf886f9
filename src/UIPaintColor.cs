/*
 * A list row for one paint colour. It shows the colour's swatch, or a "none" image for the id
 * "none", plus a lock sprite and darkening chosen from the unlock state. Init looks up the unlock
 * definition before base.Init triggers Refresh. GetUnlockString returns null when unlocked, so the
 * list label shows only the name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIPaintColor : UICustomisationListEntry
{
	public Image m_paint;
	public Image m_frame;
	public Image m_lock;
	public Image m_lockDarkeningQuad;
	public Image m_none;

	public Sprite m_defSprite;
	public Sprite m_selSprite;

	public Sprite m_lockSpriteNormal;
	public Sprite m_lockSpriteSoftCurr;
	public Sprite m_lockSpriteHardCurr;

	public GameObject m_newUnlock;

	private WargearColor m_data;
	private UnlockDef m_unlockDef;


	public override void Init(object srcData, int listIdx, bool selected)
	{
		// srcData must be a WargearColor: as yields null otherwise, and the next line reads
		// m_data.m_unlockId.
		m_data = srcData as WargearColor;

		m_unlockDef = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(m_data.m_unlockId);

		// This runs last because base.Init calls Refresh, which needs both m_data and m_unlockDef.
		base.Init(srcData, listIdx, selected);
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
		// The selected and unselected frame sprites are swapped on every Refresh.
		m_frame.sprite = m_selected ? m_selSprite : m_defSprite;

        // Rows are reused, so each branch sets both the "none" image and the paint swatch
        // visibility.
        if (m_data.m_id != "none")
        {
            m_none.gameObject.SetActive(false);
            m_paint.gameObject.SetActive(true);
            m_paint.color = m_data.m_uiColor;
        }
        else
        {
            m_none.gameObject.SetActive(true);
            m_paint.gameObject.SetActive(false);
        }

		UnlockState state = m_unlockDef.GetUnlockState();

		// Only Unlocked counts as unlocked; every other state sets m_locked, which OnClicked uses
		// to choose the Nav sound.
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

				// Any positive hard-currency price picks the hard-currency lock, and a price of 0
				// picks the soft one.
				if (m_unlockDef.m_hardCurrency > 0)
				{
					m_lock.sprite = m_lockSpriteHardCurr;
				}
				else
				{
					m_lock.sprite = m_lockSpriteSoftCurr;
				}
			}

			// A selected locked row always gets a white frame, overriding the grey set above.
			if (m_selected == true)
			{
				m_frame.color = Color.white;
            }
		}

		// The new-unlock badge follows the unlock definition's unseen flag.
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
