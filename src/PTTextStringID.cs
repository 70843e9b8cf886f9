/*
 * Sets a TextMeshProUGUI's text to the result of PTText.Get for m_textBlock and m_stringID. This
 * happens on Awake, on each OnEnable, and for every instance when RefreshAll is called. It also
 * runs in edit mode, so the editor shows the looked-up text.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
[System.Serializable]
[ExecuteInEditMode]
public class PTTextStringID : MonoBehaviour
{
    [SerializeField]
     protected TextMeshProUGUI  m_TMProObject;
     [SerializeField]
    protected string            m_stringID          = "STR_UNKNOWN";
    [SerializeField]
    protected string            m_textBlock         = string.Empty;


    public string StringID
    {
        get             { return m_stringID;     }
        set             { m_stringID = value;    }
    }

    public string TextBlock
    {
        get             { return m_textBlock;   }
        set             { m_textBlock = value;   }
    }

    public TextMeshProUGUI TMProObject
    {
        get             { return m_TMProObject;   }
        set
        {
            m_TMProObject = value;
        }
    }

    public void Awake()
    {
        LinkToTMProObject();
        RefreshTextFromStringID();
    }

    public void OnEnable()
    {
        RefreshTextFromStringID();
    }

    /// <summary>
    /// A disabled component leaves its text untouched; m_TMProObject must already be linked, which
    /// Awake does first.
    /// </summary>
    public virtual void RefreshTextFromStringID()
    {
        if(enabled)
        {
            m_TMProObject.text = PTText.Get( m_textBlock, m_stringID );
        }
    }
    /// <summary>
    /// An already assigned reference is kept; the sibling component is used only when none is set,
    /// and the result reports whether any reference exists.
    /// </summary>
    public bool LinkToTMProObject()
    {
        TextMeshProUGUI tmProOBj = gameObject.GetComponent<TextMeshProUGUI>();
        if( m_TMProObject == null )
        {
            m_TMProObject = tmProOBj;
        }

        return m_TMProObject != null;
    }

    /// <summary>
    /// Reports false when the refreshed text equals the "[MISSING!]" marker.
    /// </summary>
    public bool EditorRefreshTextFromStringID()
    {
        RefreshTextFromStringID();

        return m_TMProObject.text != "[MISSING!]";
    }

    public static void RefreshAll()
    {
        // FindObjectsOfType returns only active objects, so inactive ones refresh later through
        // their own OnEnable.
        PTTextStringID[] objs = FindObjectsOfType(typeof(PTTextStringID)) as PTTextStringID[];
        foreach (PTTextStringID obj in objs)
        {
            obj.RefreshTextFromStringID();
        }
    }

}
