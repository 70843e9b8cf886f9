/*
 * Lets the player rename their knight through the touch-screen keyboard. OpenTextEntry opens the
 * keyboard. Update filters each change to the text and writes it back. Once the keyboard reports
 * done, ConfirmName validates the result, stores it in player data and shows it, then later
 * re-enables Android immersive mode.
 */
using UnityEngine;
using System.Collections;
using Prime31;

public class KnightNameInput : MonoBehaviour
{
	void Awake()
    {
        m_nameDisplayText.text = GameData.GetInstance().GetPlayerData().GetKnightName();
	}

    const int CharacterLimit = 12;
    public void OpenTextEntry()
    {
        const string current = "";
        const string suggested = "...";
        const TouchScreenKeyboardType type = TouchScreenKeyboardType.ASCIICapable;
        // Opens with empty text and "..." as the placeholder; m_kb stays non-null until Update
        // sees the keyboard finish.
        m_kb = TouchScreenKeyboard.Open(current, type, false, false, false, false, suggested);
        m_previousText = "";
    }

    [SerializeField] PTTextMeshPro m_nameDisplayText;

    private TouchScreenKeyboard m_kb = null;
    private string m_previousText = "";

    void Update()
    {
        if (m_kb != null)
        {
            string txt = m_kb.text;
            // Filters only when the text changed, so writing the filtered text back does not loop
            // every frame.
            if (m_previousText != txt)
            {
                m_previousText = txt;
                m_kb.text = FilterName(txt);
            }

            if (m_kb.done)
            {
                ConfirmName(m_kb.text);
                m_kb = null;
            }
        }
    }

    string FilterName(string name)
    {
        // Chop down to character limit.
        int length = Mathf.Min(name.Length, CharacterLimit);
        name = name.Substring(0, length);

        // Remove un-allowed chars and trim whitespace.
        string allowed = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_-!";
        string trimmedName = name.Trim();
        name = "";
        for (int i = 0; i < trimmedName.Length; ++i)
        {
            char c = trimmedName[i];
            if (allowed.Contains(c.ToString()))
            {
                name += trimmedName[i];
            }
        }
        
        return name;
    }

    void ConfirmName(string name)
    {
        // An empty entry keeps the current name, but that name still has to pass the length check
        // below.
        if (name == "")
        {
            name = GameData.GetInstance().GetPlayerData().GetKnightName();
        }

        // Any name of one or two characters is replaced by the default knight name.
        if (name.Length < 3)
        {
            name = GameData.GetInstance().GetPlayerData().GetDefaultKnightName();
        }

        m_nameDisplayText.text = name;
        GameData.GetInstance().GetPlayerData().SetKnightName(name);

        StartCoroutine(DelayedImmersiveTrigger());
    }

    /// <summary>
    /// Waits five frames and then half a second before calling the Prime31 Android plugin to turn
    /// immersive mode back on.
    /// </summary>
    IEnumerator DelayedImmersiveTrigger()
    {
        for(int i = 0; i < 5; i++)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        EtceteraAndroid.enableImmersiveMode(true);
    }
}
