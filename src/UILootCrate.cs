/*
 * Holds three UI pieces. UILootCrate fills in a crate entry's name, its quality colour and either
 * a stack count or a level. UISpinCrate turns its object about the vertical axis by 45 times
 * RealTime.deltaTime each frame. UIDialog_SaveConflict, on Open, shows the cloud and local save
 * summaries side by side and shows local details only once the local save has finished the
 * prologue. It highlights the save with the higher level, with XP as the tie-break, and its two
 * handlers pass the user's choice to PTCloudSaveManager.TakeCloudSave.
 */
using UnityEngine;
using TMPro;

public class UILootCrate : MonoBehaviour
{
	public TextMeshProUGUI Description;
	public TextMeshProUGUI Quantity;
	public TextMeshProUGUI Level;

	public void Init(InventoryItem crate, int iCount = 1)
	{
		int iLevel = crate.GetLevel();

		// The count shows only for stacks above 1, and the level shows only for a single crate
		// above level 0, so at most one of them is visible. For a stack of 3, the entry shows "3"
		// and no level.
		Quantity.enabled = (iCount > 1);
		Quantity.text = iCount.ToString();

		Level.enabled = (iCount <= 1 && iLevel > 0);
		Level.text = iLevel.ToString();

		Description.text = crate.GetNameText();
		Description.color = InventoryItem.GetQualityColor(crate.GetQuality());
	}
}

public class UISpinCrate : MonoBehaviour
{
	void Start () 
	{
		
	}
	
	void Update () 
	{
		transform.Rotate(0.0f, RealTime.deltaTime * 45.0f, 0.0f);
	}
}

public class UIDialog_SaveConflict : PTUIDialogBase
{
    [SerializeField]
    private UISaveConflictLevelDisplay m_cloudSaveLevelDisplay;
    [SerializeField]
    private TextMeshProUGUI m_cloudSaveTimeStamp;
    [SerializeField]
    private TextMeshProUGUI m_cloudSaveDevice;
    [SerializeField]
    private TextMeshProUGUI m_cloudSaveCurrencies;

    [SerializeField]
    private UISaveConflictLevelDisplay m_localSaveLevelDisplay;
    [SerializeField]
    private TextMeshProUGUI m_localSaveTimeStamp;
    [SerializeField]
    private TextMeshProUGUI m_localSaveDevice;
    [SerializeField]
    private TextMeshProUGUI m_localSaveCurrencies;
    [SerializeField]
    private GameObject m_localSaveInfo;
    [SerializeField]
    private GameObject m_localSaveNone;

    [SerializeField]
    private UINavButton m_useCloudButton;
    [SerializeField]
    private UINavButton m_useLocalButton;

    public override void Open()
    {
        base.Open();

        PTCloudSaveManager.SaveInfo cloudSaveInfo = PTCloudSaveManager.GetCloudSaveInfo();
        m_cloudSaveLevelDisplay.Setup(cloudSaveInfo.knightName, cloudSaveInfo.level, cloudSaveInfo.xpWithinLevel);
        // The "g" format gives a short date and time in the current culture.
        m_cloudSaveTimeStamp.text = cloudSaveInfo.timeStamp.ToString("g", System.Globalization.CultureInfo.CurrentCulture);
        m_cloudSaveDevice.text = cloudSaveInfo.device;
        m_cloudSaveCurrencies.text = GameText.GetDualCurrencyString(cloudSaveInfo.hardCurr, cloudSaveInfo.softCurr);

        PTCloudSaveManager.SaveInfo localSaveInfo = PTCloudSaveManager.GetLocalSaveInfo();
        if (localSaveInfo.prologueDone)
        {
            m_localSaveInfo.SetActive(true);
            m_localSaveNone.SetActive(false);

            m_localSaveLevelDisplay.Setup(localSaveInfo.knightName, localSaveInfo.level, localSaveInfo.xpWithinLevel);
            m_localSaveTimeStamp.text = localSaveInfo.timeStamp.ToString("g", System.Globalization.CultureInfo.CurrentCulture);
            m_localSaveDevice.text = localSaveInfo.device;
            m_localSaveCurrencies.text = GameText.GetDualCurrencyString(localSaveInfo.hardCurr, localSaveInfo.softCurr);
        }
        else
        {
            m_localSaveInfo.SetActive(false);
            m_localSaveNone.SetActive(true);
        }        

        // Recommend option with highest level + xp        
        int higherSave = 0;
        if (cloudSaveInfo.level > localSaveInfo.level)
        {
            higherSave = 1;
        }
        if (cloudSaveInfo.level < localSaveInfo.level)
        {
            higherSave = -1;
        }
        if (higherSave == 0)
        {
            if (cloudSaveInfo.xpWithinLevel > localSaveInfo.xpWithinLevel)
            {
                higherSave = 1;
            }
            if (cloudSaveInfo.xpWithinLevel < localSaveInfo.xpWithinLevel)
            {
                higherSave = -1;
            }
        }

        m_useCloudButton.SetHighlighted(higherSave == 1);
        m_useLocalButton.SetHighlighted(higherSave == -1);
    }

    public void TakeLocalSave()
    {
        // The flag tells the manager which save to keep: false keeps the local one and true takes
        // the cloud one.
        PTCloudSaveManager.TakeCloudSave(false);
    }

    public void TakeCloudSave()
    {
        PTCloudSaveManager.TakeCloudSave(true);
    }
}
