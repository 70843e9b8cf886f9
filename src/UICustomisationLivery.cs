/*
 * A list row for a livery. Init chooses between a standard layout (thumbnail and localised name)
 * and a customisable layout (the player's knight name), then looks up the unlock definition. It
 * then calls base.Init, which triggers Refresh. Refresh derives m_locked from the unlock state and
 * shows the locked text, greys the name for Locked_Cannot_Afford, and toggles the new-unlock
 * badge.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICustomisationLivery : UICustomisationListEntry
{

	public RawImage m_thumb;

	public Image m_frame;
	public Image m_lock;

	public Sprite m_defSprite;
	public Sprite m_selSprite;

	public TextMeshProUGUI m_nameLabel;
	public TextMeshProUGUI m_lockedText;

    public TextMeshProUGUI m_playerNameLabel;

    public GameObject m_GroupStandard;
    public GameObject m_GroupCustomisable;

    public GameObject m_newUnlock;

    private WargearLiveryData m_data;
	private UnlockDef m_unlockDef;

    private bool m_isCustomizableLivery;

	public override void Init(object srcData, int listIdx, bool selected)
	{
        // srcData must be a WargearLiveryData: as yields null for any other type, and the next
        // line reads m_data.m_type.
        m_data = srcData as WargearLiveryData;

        m_isCustomizableLivery = m_data.m_type == WargearLiveryType.Customizable;

        m_GroupStandard.SetActive(!m_isCustomizableLivery);
        m_GroupCustomisable.SetActive(m_isCustomizableLivery);

        if(m_isCustomizableLivery)
        {
            m_playerNameLabel.text = GameData.GetInstance().GetPlayerData().GetKnightName();
        }
        else
        {
            m_thumb.texture = WargearDatabase.GetInstance().LoadLiveryThumbnail(m_data);
            m_nameLabel.text = GameText.Get(m_data.m_name);
        }

        // This must run before base.Init, because the Refresh that base.Init calls reads
        // m_unlockDef.
        m_unlockDef = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(m_data != null ? m_data.m_unlockId : string.Empty);

		base.Init(srcData, listIdx, selected);
	}

    public override object GetData()
    {
        return m_data;
    }

	public override string GetName()
	{
		if (m_data != null)
		{
			return GameText.Get(m_data.m_name);
		}
		return string.Empty;
	}

    public override void Refresh()
    {
        // The selected and unselected frame sprites are swapped on every Refresh, so a change of
        // selection alone updates the frame.
        m_frame.sprite = m_selected ? m_selSprite : m_defSprite;

        UnlockState state = m_unlockDef.GetUnlockState();

        if (state == UnlockState.Unlocked )
        {
            m_locked = false;
        }
        else
        {
            m_locked = true;
        }

        if (m_locked == false)
        {
            // When unlocked, the lock is hidden by disabling the Image component, whereas the
            // locked text is hidden through its GameObject.
            m_lock.enabled = false;
            m_lockedText.gameObject.SetActive(false);
            // Resets the name to white so a reused row doesn't keep the grey of an earlier locked
            // state.
            m_nameLabel.color = Color.white;
        }
        else
        {
            m_lockedText.text = m_unlockDef.GetLockedText();
            m_lockedText.gameObject.SetActive(true);

            if (state == UnlockState.Locked_Cannot_Afford)
            {
                m_nameLabel.color = Color.gray;
            }
            else
            {
                m_nameLabel.color = Color.white;
            }
        }

        // The new-unlock badge follows the unlock definition's unseen flag on every Refresh.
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
