/*
 * Static helpers that fetch localised strings from the "TextBlock_Main" block through PTText and
 * fill them with string.Format. They build currency amounts, durations, chance and rarity labels,
 * reward tooltips, check boxes and Roman numerals. On its first call, Initialise registers the
 * supported languages, picks one from the system language and refreshes scene text. On every call
 * it registers the shared token replacer with PTUICustomLayout. SetLanguage and
 * RefreshAllTextInScene redraw existing text, and every localised format used here must have
 * placeholders that match the arguments these helpers pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameText
{
    /// <summary>
    /// Guards the one-time language setup in Initialise; it is set only after the scene refresh has
    /// run.
    /// </summary>
    private static bool s_initialised = false;
    /// <summary>
    /// One shared instance, handed to PTUICustomLayout on each Initialise call and also used
    /// directly by ReplaceTokens.
    /// </summary>
    private static GameTextTokenReplacer s_tokenReplacer = new GameTextTokenReplacer();

    /// <summary>
    /// Colour tags passed as argument {0} into the currency format strings, with the amount
    /// following as {1}.
    /// </summary>
    private static string s_softCurrencyColorString = "<#00B0FF>";
    private static string s_hardCurrencyColorString = "<#FFD820>";
    private static string s_vipColorString = "<#adeeff>";

    public static void Initialise()
    {
        if (s_initialised == false)
        {
            PTLanguages.AddSupportedLanguage(PTLanguage.en_GB);
            PTLanguages.AddSupportedLanguage(PTLanguage.fr_FR);
            PTLanguages.AddSupportedLanguage(PTLanguage.it_IT);
            PTLanguages.AddSupportedLanguage(PTLanguage.de_DE);
            PTLanguages.AddSupportedLanguage(PTLanguage.es_MX);
            PTLanguages.AddSupportedLanguage(PTLanguage.pt_BR);
            PTLanguages.AddSupportedLanguage(PTLanguage.ru_RU);
            PTLanguages.AddSupportedLanguage(PTLanguage.tr_TR);
            PTLanguages.AddSupportedLanguage(PTLanguage.ko_KR);
            PTLanguages.AddSupportedLanguage(PTLanguage.ja_JP);
            PTLanguages.AddSupportedLanguage(PTLanguage.zh_CN);
            PTLanguages.AddSupportedLanguage(PTLanguage.zh_TW);
            
            // The order is needed: languages are registered first, then one is chosen from the
            // system language, and only then is scene text refreshed.
            PTLanguages.InitialiseFromSystemLanguage();

            RefreshAllTextInScene();
            s_initialised = true;
        }

        // This sits outside the guard, so repeated Initialise calls register the same replacer
        // again each time.
        PTUICustomLayout.RegisterTokenReplacer(s_tokenReplacer);
    }
        
    public static string Get(string strID)
    {
        return PTText.Get("TextBlock_Main", strID);
    }

    /// <summary>
    /// The looked-up text is used as a composite format string, and string.Format throws
    /// FormatException if it references an index beyond the substitutions given.
    /// </summary>
    public static string Get(string strID, params object[] substitutions)
    {
        string format = PTText.Get("TextBlock_Main", strID);
        return string.Format(format, substitutions);
    }

    public static string GetOffWhiteColor() {
        return "<#e6e6e6>";
    }

    /// <summary>
    /// Each channel is scaled from 0–1 to 0–255 by truncation, so r=1, g=0.5, b=0 gives 255, 127, 0
    /// and "&lt;#FF7F00&gt;". Alpha is dropped and channels outside 0–1 are not clamped.
    /// </summary>
    public static string GetTMProColorTag(Color col)
    {
        return "<#" + string.Format("{0:X2}{1:X2}{2:X2}>", (int)((col).r * 255.0f), (int)((col).g * 255.0f), (int)((col).b * 255.0f));
    }

    /// <summary>
    /// The looked-up format receives the colour tag as {0} and the amount as {1}.
    /// </summary>
    public static string GetCurrencyString(string strFormatID, string colorString, int value)
    {
        string format = Get(strFormatID);
        return string.Format(format, colorString, value);
    }

    /// <summary>
    /// This nests two lookups: the typed overload builds the coloured amount, which then fills {0}
    /// of strFormatID's text.
    /// </summary>
    public static string GetCurrencyString(string strFormatID, ECurrencyType type, int value)
    {
        string format = Get(strFormatID);
        return string.Format(format, GetCurrencyString(type, value));
    }

    /// <summary>
    /// Each branch pairs a format ID with its matching colour tag. Any type other than Soft or Hard
    /// yields the literal "!INVALID!" rather than throwing.
    /// </summary>
    public static string GetCurrencyString(ECurrencyType type, int value)
    {
        switch (type)
        {
            case ECurrencyType.Soft:    return GetCurrencyString("STR_SOFT_CURRENCY_X", s_softCurrencyColorString, value);
            case ECurrencyType.Hard:    return GetCurrencyString("STR_HARD_CURRENCY_X", s_hardCurrencyColorString, value);
            default: return "!INVALID!";
        }
    }

    /// <summary>
    /// This uses the same dispatch as GetCurrencyString(type, value) but with the plus-prefixed
    /// format IDs.
    /// </summary>
    public static string GetPlusCurrencyString(ECurrencyType type, int value)
    {
        switch (type)
        {
            case ECurrencyType.Soft:    return GetCurrencyString("STR_PLUS_SOFT_CURRENCY_X", s_softCurrencyColorString, value);
            case ECurrencyType.Hard:    return GetCurrencyString("STR_PLUS_HARD_CURRENCY_X", s_hardCurrencyColorString, value);
            default: return "!INVALID!";
        }
    }

    /// <summary>
    /// This uses the same dispatch with the NOICON format IDs; the colour tag is still passed as
    /// {0}.
    /// </summary>
    public static string GetCurrencyStringWithoutIcon(ECurrencyType type, int value)
    {
        switch (type)
        {
            case ECurrencyType.Soft:    return GetCurrencyString("STR_SOFT_CURRENCY_X_NOICON", s_softCurrencyColorString, value);
            case ECurrencyType.Hard:    return GetCurrencyString("STR_HARD_CURRENCY_X_NOICON", s_hardCurrencyColorString, value);
            default: return "!INVALID!";
        }
    }

    public static string GetGearScoreString(int gearScore)
    {
        // The score is turned into a string before formatting, so any numeric format specifier in
        // the localised text has no effect on it.
        string base_str = string.Format(GameText.Get("STR_GEARSCORE_WITH_ICON_FIRST"), gearScore.ToString());
        // Wraps the text in the off-white tag and closes it with </color>.
        return string.Format("{0}{1}</color>", GetOffWhiteColor(), base_str);
    }

    public static string GetCurrencyName(ECurrencyType type)
    {
        switch (type)
        {
            case ECurrencyType.Soft:    return Get("STR_SOFT_CURRENCY");
            case ECurrencyType.Hard:    return Get("STR_HARD_CURRENCY");
            default: return "!INVALID!";
        }
    }


    // display a string showing as many currencies as we have - eg a currency string that shows both hard and soft currency
    public static string GetDualCurrencyString(int hard, int soft)
    {
        // Zero for both gives a dash. Negative values fall to the later branches: with hard=0 and
        // soft=-5, no test passes and the last branch shows a hard amount of 0.
        if (soft == 0 && hard == 0)
        {
            return "-";
        }
        else if (soft > 0 && hard > 0)
        {
            // Hard currency is listed first, separated from soft by two spaces.
            return string.Format("{0}  {1}", GetCurrencyString(ECurrencyType.Hard, hard), GetCurrencyString(ECurrencyType.Soft, soft));
        }
        else if (soft > 0)
        {
            return GetCurrencyString(ECurrencyType.Soft, soft);
        }
        else
        {
            return GetCurrencyString(ECurrencyType.Hard, hard);
        }
    }

    public static string GetFormattedDaysHoursMinsSecs(string format, System.TimeSpan span)
    {
        // The span's components are used, so Days carries whole days while Hours stays within
        // 0–23.
        return GetFormattedDaysHoursMinsSecs(format, span.Days, span.Hours, span.Minutes, span.Seconds);
    }
    
    public static string GetFormattedDaysHoursMinsSecs(string format, int day, int hour, int min, int sec)
    {
        string formatted_string = GetDaysHoursMinsSecs(day, hour, min, sec);
        // The format argument is a string ID looked up with Get, and the assembled duration fills
        // its {0}.
        return string.Format(Get(format), formatted_string);
    }

    public static string GetFormattedDaysHoursMinsSecs(string format, int seconds)
    {
        // Seconds become 100-nanosecond ticks, 10,000,000 per second, and the long cast keeps the
        // product from overflowing int. For example, 90061 seconds becomes 1 day, 1 hour, 1 minute
        // and 1 second.
        long n = ((long)seconds * 10000000L);
        System.TimeSpan time_span = new System.TimeSpan(n);

        string formatted_string = GetDaysHoursMinsSecs(time_span);
        return string.Format(Get(format), formatted_string);
    }

    public static string GetDaysHoursMinsSecs(System.TimeSpan span)
    {
        return GetDaysHoursMinsSecs(span.Days, span.Hours, span.Minutes, span.Seconds);
    }

    public static string GetDaysHoursMinsSecs(int day, int hour, int min, int sec)
    {
        // The day count picks the form: 0 omits days, 1 uses the singular text, 2–4 a separate
        // form and 5 or more the general one. For example, day=3 selects STR_DATETIME_D234HMS, and
        // negative days also pass day < 5.
        if (day == 0)       return string.Format(Get("STR_DATETIME_HMS"),        hour, min, sec);
        if (day == 1)       return string.Format(Get("STR_DATETIME_D1HMS"),    day, hour, min, sec);
        else if (day < 5)   return string.Format(Get("STR_DATETIME_D234HMS"),    day, hour, min, sec);
        else                return string.Format(Get("STR_DATETIME_DHMS"),        day, hour, min, sec);
    }

    public static string GetHoursMinsSecs(int hour, int min, int sec)
    {
        return string.Format(Get("STR_DATETIME_HMS"), hour, min, sec);
    }

    public static string GetHoursMinsSecs(System.TimeSpan span)
    {
        // TotalHours is truncated so whole days fold into hours: 1 day, 2 hours and 5 minutes
        // gives 26 hours.
        return GetHoursMinsSecs((int)span.TotalHours, span.Minutes, span.Seconds);
    }
    public static string GetDays(int day)
    {
        // This uses the same 1 / 2–4 / other split as GetDaysHoursMinsSecs. Zero and negative
        // values take the 2–4 form because they are below 5.
        if (day == 1) return string.Format(Get("STR_DATETIME_D1"), day);
        else if (day < 5) return string.Format(Get("STR_DATETIME_D234"), day);
        else return string.Format(Get("STR_DATETIME_D"), day);
    }

    public static string GetHours(int hours)
    {
        if (hours == 1) return string.Format(Get("STR_DATETIME_H1"), hours);
        else if (hours < 5) return string.Format(Get("STR_DATETIME_H234"), hours);
        else return string.Format(Get("STR_DATETIME_H"), hours);
    }

    public static string GetMinutes(int minutes)
    {
        if (minutes == 1) return string.Format(Get("STR_DATETIME_M1"), minutes);
        else if (minutes < 5) return string.Format(Get("STR_DATETIME_M234"), minutes);
        else return string.Format(Get("STR_DATETIME_M"), minutes);
    }

    public static string GetSeconds(int seconds)
    {
        if (seconds == 1) return string.Format(Get("STR_DATETIME_S1"), seconds);
        else if (seconds < 5) return string.Format(Get("STR_DATETIME_S234"), seconds);
        else return string.Format(Get("STR_DATETIME_S"), seconds);
    }
    
    public static string GetCheckBoxString(ECheckBoxState checkBoxState)
    {
        switch(checkBoxState)
        {
            // Each state pairs a coloured sprite with an uncoloured one. Empty and any unlisted
            // state share the grey default.
            case ECheckBoxState.Tick:  return "<#00ff00><sprite=3></color><sprite=2>";
            case ECheckBoxState.Cross: return "<#ff0000><sprite=7></color><sprite=6>";
            case ECheckBoxState.Empty:
            default: return "<#777777><sprite=5></color><sprite=4>";
        }
    }

    public static string GetChanceString(float chanceValue)
    {
        // SupplyRunChances needs at least four entries, read as ascending band limits; fewer
        // throws ArgumentOutOfRangeException. Comparison is strict, so with limits 20, 40, 60, 80
        // a value of 40 reads medium.
        List<int> chances = CoreValues.Get().SupplyRunChances;

        if (chanceValue < chances[0])        return Get("STR_CHANCE_VERY_LOW");
        else if (chanceValue < chances[1])   return Get("STR_CHANCE_LOW");
        else if (chanceValue < chances[2])   return Get("STR_CHANCE_MEDIUM");
        else if (chanceValue < chances[3])   return Get("STR_CHANCE_HIGH");
        else                                return Get("STR_CHANCE_VERY_HIGH");
    }

    public static string GetRarityString(float chanceValue)
    {
        // Uses the same limits as GetChanceString, mapped in reverse so a lower chance reads as a
        // higher rarity.
        List<int> chances = CoreValues.Get().SupplyRunChances;

        if (chanceValue < chances[0])        return Get("STR_RARITY_VERY_HIGH");
        else if (chanceValue < chances[1])   return Get("STR_RARITY_HIGH");
        else if (chanceValue < chances[2])   return Get("STR_RARITY_MEDIUM");
        else if (chanceValue < chances[3])   return Get("STR_RARITY_LOW");
        else                                return Get("STR_RARITY_VERY_LOW");
    }

    public static string GetTooltipRewardString(RewardInstance rewardInstance)
    {
        // An empty string is returned for unmatched data types and for any quality or consumable
        // not tested below. A null rewardInstance throws on this call.
        RewardInstanceData data = rewardInstance.GetInstanceData();

        if (data is RewardInstanceDataCurrency)
        {
            RewardInstanceDataCurrency currency = (data as RewardInstanceDataCurrency);
            // Any currency type other than Hard, including unlisted ones, takes the soft-currency
            // text.
            if (currency.m_curType == ECurrencyType.Hard)
            {
                return Get("STR_TOOLTIP_REWARD_HARD_CURRENCY");
            }
            else
            {
                return Get("STR_TOOLTIP_REWARD_SOFT_CURRENCY");
            }
        }
        else if (data is RewardInstanceDataItem)
        {
            RewardInstanceDataItem item = (data as RewardInstanceDataItem);
            if (item.m_quality == ItemQuality.Reinforced)
            {
                return Get("STR_TOOLTIP_REWARD_GREEN_LOOT_CRATE");
            }
            else if (item.m_quality == ItemQuality.Superior)
            {
                return Get("STR_TOOLTIP_REWARD_BLUE_LOOT_CRATE");
            }
            else if (item.m_quality == ItemQuality.Masterwork)
            {
                return Get("STR_TOOLTIP_REWARD_PURPLE_LOOT_CRATE");
            }
            else if(item.m_quality == ItemQuality.Artifact)
            {
                return Get("STR_TOOLTIP_REWARD_ORANGE_LOOT_CRATE");
            }
        }
        else if (data is RewardInstanceDataConsumable)
        {
            RewardInstanceDataConsumable item = (data as RewardInstanceDataConsumable);
            if (item.m_consumable == EConsumable.Revive)
            {
                return Get("STR_TOOLTIP_REWARD_BOOST_REVIVE");
            }
            else if (item.m_consumable == EConsumable.BoostCurrency)
            {
                return Get("STR_TOOLTIP_REWARD_BOOST_CURRENCY");
            }
            else if (item.m_consumable == EConsumable.BoostKnight)
            {
                return Get("STR_TOOLTIP_REWARD_BOOST_KNIGHT");
            }
            else if (item.m_consumable == EConsumable.BoostLoot)
            {
                return Get("STR_TOOLTIP_REWARD_BOOST_LOOT");
            }
            else if (item.m_consumable == EConsumable.BoostXP)
            {
                return Get("STR_TOOLTIP_REWARD_BOOST_XP");
            }
        }

        return string.Empty;
    }


    /// <summary>
    /// Each decimal digit indexes its own table: 1994 gives M + CM + XC + IV, which is MCMXCIV.
    /// Input should be 0–3999, since zero yields an empty string and a thousands digit of 4 or
    /// more, or a negative value, indexes outside the tables.
    /// </summary>
    public static string RomanNumerals(int value)
    {
        string[] ms = { "", "M", "MM", "MMM" };
        string[] cs = { "", "C", "CC", "CCC", "CD", "D", "DC", "DCC", "DCCC", "CM" };
        string[] xs = { "", "X", "XX", "XXX", "XL", "L", "LX", "LXX", "LXXX", "XC" };
        string[] units = { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX" };

        string result = "";
        result += ms[value / 1000 % 10];
        result += cs[value / 100 % 10];
        result += xs[value / 10 % 10];
        result += units[value % 10];
        return result;
    }

    public static string FormatWithRomanNumerals(string format, int value)
    {
        string roman_numerals = RomanNumerals(value);
        return string.Format(format, roman_numerals);
    }

    /// <summary>
    /// Uses the same replacer instance that Initialise registers.
    /// </summary>
    public static string ReplaceTokens(string str)
    {
        return s_tokenReplacer.ReplaceTokens(str);
    }

    public static string GetSoftCurrencyColorString()
    {
        return s_softCurrencyColorString;
    }

    public static string GetHardCurrencyColorString()
    {
        return s_hardCurrencyColorString;
    }

    public static string GetVIPColorString()
    {
        return s_vipColorString;
    }


    public static void RefreshAllTextInScene()
    {
		PTTextStylesAndFontsManager.InstantiateIfNeededAndSwitchToFont();
        PTTextStringID.RefreshAll();
    }

    public static void SetLanguage(PTLanguage lang)
    {
        // The language is changed first so the refresh below fetches text in the new language.
        PTLanguages.SetSupportedLanguage(lang);
        RefreshAllTextInScene();
    }
}
