/*
 * A singleton ScriptableObject that holds every text style and switches them all to the font set
 * for the current language. The instance registers itself in OnEnable, which also applies the font
 * set. InstantiateIfNeededAndSwitchToFont either loads the asset from Resources, whose OnEnable
 * then applies the fonts, or forces the switch again on an existing instance. Selecting a set
 * updates each style and then asks PTTextStyleManager to reapply styles to text already shown.
 */
using UnityEngine;

public class PTTextStylesAndFontsManager : ScriptableObject {

    [SerializeField]
    PTTextStyle[]           m_AllStyles;

    EPTFontSet              m_currentFontSet;

    static PTTextStylesAndFontsManager s_instance;

    /// <summary>
    /// The load branch does not switch fonts itself, because loading a ScriptableObject runs its
    /// OnEnable, which does.
    /// </summary>
    public static void InstantiateIfNeededAndSwitchToFont()
    {
        if (s_instance == null)
        {
            s_instance = Resources.Load("PTTextStylesAndFontsManager") as PTTextStylesAndFontsManager;
        }
        else
        {
            s_instance.UseFontSetForCurrentLanguage( true );
        }
    }

    void OnEnable()
    {
        s_instance = this;
        UseFontSetForCurrentLanguage( true );
    }

    public void UseFontSetForCurrentLanguage(bool force = false)
    {
        EPTFontSet   newFontSet = GetFontSetFromLanguage( PTLanguages.GetCurrentLanguage() );

        // force reapplies the set even when the language maps to the set already in use.
        if( newFontSet != m_currentFontSet || force )
        {
            m_currentFontSet = newFontSet;

            SelectFontSet( newFontSet, true );
        }
    }

    /// <summary>
    /// The style at index 0 serves as the default; s_instance must already be loaded.
    /// </summary>
    public static PTTextStyle GetDefaultStyle()
    {
        if( s_instance.m_AllStyles != null && s_instance.m_AllStyles[0] != null )
        {
            return s_instance.m_AllStyles[0];
        }

        return null;
    }

    public EPTFontSet GetFontSetFromLanguage( PTLanguage language )
    {
        EPTFontSet fontSet = EPTFontSet.Latin;

        // Any language without its own case falls through to default and gets Latin.
        switch( language )
        {   //  Default to Latin - has glyphs to cover all these lang
            case PTLanguage.en_US:
            case PTLanguage.en_GB:
            case PTLanguage.fr_FR:
            case PTLanguage.it_IT:
            case PTLanguage.de_DE:
            case PTLanguage.es_ES:
            case PTLanguage.pt_PT:
            case PTLanguage.pl_PL:
            case PTLanguage.pt_BR:
            case PTLanguage.es_MX:
            case PTLanguage.fr_CA:
            case PTLanguage.tr_TR:
            default:
                fontSet = EPTFontSet.Latin;
                break;

            case PTLanguage.ru_RU:
                fontSet = EPTFontSet.Cyrillic;
                break;

            case PTLanguage.zh_CN:
                fontSet = EPTFontSet.Chinese_Simplified;
                break;

            case PTLanguage.zh_TW:
                fontSet = EPTFontSet.Chinese_Traditional;
                break;

            case PTLanguage.ja_JP:
                fontSet = EPTFontSet.Japanese;
                break;

            case PTLanguage.ko_KR:
                fontSet = EPTFontSet.Korean;
                break;
        }

        return fontSet;
    }

    public void SelectFontSet( EPTFontSet fontSet, bool forceTextRefresh = false )
    {
        for( int i = 0; i < m_AllStyles.Length; ++i )
        {
            m_AllStyles[i].SelectFontSet( fontSet );
        }

        // Restyles the text already shown, which otherwise keeps the old font set.
        if( forceTextRefresh )
        {
            PTTextStyleManager.ForceReapplyTextStyle();
        }
    }
}
