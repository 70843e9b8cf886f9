using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;


/// <summary>
/// A warpper for unity SystemLanguage to avoid dealing with weird unity enum strings.
/// </summary>
public enum PTLanguage
{
    en_GB,
    fr_FR,
    it_IT,
    de_DE,
    es_MX,
    pt_BR,
    pl_PL,
    ru_RU,
    ja_JP,
    zh_CN,
    zh_TW,
    ko_KR,
    tr_TR,
    sv_SE,
    hu_HU,
    nl_NL,
    ca_ES,
    da_DK,
    fi_FI,
    nb_NO,
    pt_PT,
    ro_RO,
    sk_SK, 
    uk_UA,
    en_US,
    es_ES,
    fr_CA,
    Null
}

/// <summary>
/// This handles the preparation of language as supported by the application.
/// Note that the application will need to handle the names of the enumeration, a structural choice for this is to name fonts by
/// filename.xxx.EXTENSION standard.
/// </summary>
public class PTLanguages
{
    static int s_currentSupportedLanguageIndex = -1;
    static List<PTLanguage> s_supportedLanguages = new List<PTLanguage>();

    public static Dictionary<SystemLanguage,PTLanguage> s_languageDictionary = new Dictionary<SystemLanguage,PTLanguage>
    {
        {SystemLanguage.English,PTLanguage.en_GB},
        {SystemLanguage.French,PTLanguage.fr_FR},
        {SystemLanguage.Italian,PTLanguage.it_IT},
        {SystemLanguage.German,PTLanguage.de_DE},
        {SystemLanguage.Spanish,PTLanguage.es_MX},
        {SystemLanguage.Portuguese,PTLanguage.pt_BR},
        {SystemLanguage.Polish,PTLanguage.pl_PL},
        {SystemLanguage.Russian,PTLanguage.ru_RU},
        {SystemLanguage.Japanese,PTLanguage.ja_JP},
        {SystemLanguage.ChineseSimplified,PTLanguage.zh_CN},
        {SystemLanguage.Korean,PTLanguage.ko_KR},
        {SystemLanguage.Turkish,PTLanguage.tr_TR }
    };

    public static PTLanguage systemPTLanguage
    {
        get
        {
            SystemLanguage systemLanguage = Application.systemLanguage;
            PTLanguage ptLang = PTLanguage.en_GB;
            s_languageDictionary.TryGetValue(systemLanguage, out ptLang);
#if UNITY_ANDROID
            using (var localeClass = new AndroidJavaClass("java.util.Locale"))
            {
                using (var defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
                {
                    var locale = defaultLocale.Call<string>("toString"); // "zh_TW" e.g.
                    if (locale == "zh_TW")
                        ptLang = PTLanguage.zh_TW;
                }
            }
#endif
            return ptLang;
        }
    }

    public static string GetDeviceCountryString()
    {
        return "GB";
    }
    
    /// <summary>
    /// Gets the language filename with the current language inserted before the Extension '.' e.g. xx.YY.ttf
    /// </summary>
    public static string GetFilenameWithLanguage(string filename)
    {
        int i = filename.LastIndexOf('.');
        if (i < 0)
            i = filename.Length;
        return filename.Insert(i, "." + GetCurrentLanguageID());
    }

    public static string GetStringWithoutLanguageExtension(string inString)
    {
        foreach (var ptLang in s_languageDictionary.Values)
        {
            var toRemove = "_" + ptLang;
            if(inString.Contains(toRemove))
            {
                int i = inString.IndexOf(toRemove);
                return inString.Remove(i);
            }
        }

        return null;
    }


    public static PTLanguage GetCurrentLanguage()
    {
        if (s_currentSupportedLanguageIndex == -1)
        {
            return PTLanguage.en_GB;
        }
        return s_supportedLanguages[s_currentSupportedLanguageIndex];
    }
    
    public static string GetCurrentLanguageID()
    {
        return GetCurrentLanguage().ToString();
    }

    public static string GetLanguageID(PTLanguage language)
    {
        return language.ToString();
    }

    public static void ClearSupportedLanguages()
    {
        s_supportedLanguages.Clear();
    }

    public static void AddSupportedLanguage(PTLanguage language)
    {
        s_supportedLanguages.Add(language);
    }

    public static void InitialiseFromSystemLanguage()
    {
        s_currentSupportedLanguageIndex = 0;
        PTLanguage initPTLanguage = systemPTLanguage;
        int index = s_supportedLanguages.IndexOf(initPTLanguage);
        if (index >= 0)
        {
            s_currentSupportedLanguageIndex = index;
        }
        SetCulture();
    }

    private static void SetCulture()
    {
        string cultureString = s_supportedLanguages[s_currentSupportedLanguageIndex].ToString().Replace('_', '-');

        //Hack to set Turkish to Italian
        if (cultureString == "tr-TR")
        {
            cultureString = "it-IT";
        }

        string deviceCounry = GetDeviceCountryString();
        if (deviceCounry == "US")
            cultureString = "en-US";

        Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureString);
    }

    /// <summary>
    /// This method moves to the next language defined in the initialise supported languages.
    /// If the last supported language was current the first supported language will be used.
    /// </summary>
    public static void CycleSupportedLanguage()
    {
        // increment
        s_currentSupportedLanguageIndex++;

        // roll back
        if (s_currentSupportedLanguageIndex >= s_supportedLanguages.Count)
            s_currentSupportedLanguageIndex = 0;
        
        PTText.ReloadAllBlocks();
        SetCulture();
    }

    /// <summary>
    /// This method is a safe way to set the supported language. If the language requested is not supported
    /// the system will pick the first language in the supported languages list.
    /// </summary>
    /// <param name="language">Language.</param>
    public static void SetSupportedLanguage(PTLanguage language)
    {
        s_currentSupportedLanguageIndex = s_supportedLanguages.FindIndex(x => x == language);
        if (s_currentSupportedLanguageIndex < 0)
            s_currentSupportedLanguageIndex = 0;
        PTText.ReloadAllBlocks();
        SetCulture();
    }

    public static bool IsSupportedLanguage(PTLanguage lang)
    {
        for (int i = 0;i<s_supportedLanguages.Count;i++)
        {
            if (lang == s_supportedLanguages[i])
                return true;
        }
        return false;
    }

    public static string GetCurrentCulture()
    {
        return Thread.CurrentThread.CurrentCulture.DisplayName;
    }
}
