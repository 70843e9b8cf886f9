/*
 * Fills one row of a VIP tier list from CoreValues data for a given tier: title, six benefit lines
 * in the tier colour and the unlock cost, and marks whether the player has reached the tier. The
 * tier equal to the player's VIP level is highlighted, and Update then cycles its title between
 * two colours. Benefit lines come from small helpers that turn multipliers into percentages and
 * join several bonuses with newlines, falling back to "-" when a tier adds nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class VIPBenefitsList : MonoBehaviour
{
    #region serialized_variables

    [SerializeField]
    private PTTextMeshPro m_title;
    [SerializeField]
    private PTTextMeshPro m_requires;
    [SerializeField]
    private PTTextMeshPro[] m_benefits;
    [SerializeField]
    private Image[] m_panels;
    [SerializeField]
    private Image m_vipIconBG;

    [SerializeField]
    private AnimationCurve m_highlightinFadeCurve;
    [SerializeField]
    private Color[] m_highlightingColors;

    #endregion

    #region private_variables

    private bool m_highlighted;
    private float m_highlightTimer;

    #endregion

    public void Refresh(int level)
    {
        VIPBen benefitInfo = CoreValues.Get().VIPBens[level];

        m_title.text = GameText.Get("STR_VIP_TITLE_" + level);
        m_title.color = benefitInfo.Colour;

        int playerVipLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
        // Tiers up to and including the player's own level count as reached and show the icon
        // background.
        bool achieved = level <= playerVipLevel;
        
        m_vipIconBG.gameObject.SetActive(achieved);
        m_requires.gameObject.SetActive(!achieved);
        
        // Net effect: the requirement text is shown only for the tier just above the player's,
        // overriding the visibility set above.
        if(level - 1 == playerVipLevel)
        {
            m_requires.gameObject.SetActive(true);
        }
        else
        {
            m_requires.gameObject.SetActive(false);
        }

        if(playerVipLevel == level)
        {
            m_highlighted = true;
        }
        else
        {
            m_highlighted = false;
        }

        // Rows 0 to 2 are multiplier bonuses, row 3 crafting, row 4 patrols and row 5 special
        // rewards.
        m_benefits[0].text = MultiplierToPercentageString(benefitInfo.LDQ);
        m_benefits[0].color = benefitInfo.Colour;
        m_benefits[1].text = MultiplierToPercentageString(benefitInfo.CuRe);
        m_benefits[1].color = benefitInfo.Colour;
        m_benefits[2].text = MultiplierToPercentageString(benefitInfo.RR);
        m_benefits[2].color = benefitInfo.Colour;
        List<CS> craftingSlots = CoreValues.Get().CrSlots;
        int numAdditionalCraftingSlots = 0;
        // Counts VIP-flagged crafting slots whose FL equals this tier.
        for(int i = 0; i < craftingSlots.Count; i++)
        {
            if(craftingSlots[i].VIP)
            {
                if(craftingSlots[i].FL == level)
                    numAdditionalCraftingSlots++;
            }
        }
        m_benefits[3].text = GetCraftingBonusString(numAdditionalCraftingSlots, benefitInfo.CrSp);
        m_benefits[3].color = benefitInfo.Colour;
        m_benefits[4].text = GetPatrolBonusString(benefitInfo.PInc, benefitInfo.PReg);
        m_benefits[4].color = benefitInfo.Colour;
        m_benefits[5].text = GetSpecialBenefitString(level, benefitInfo.LoyaltyCrates);
        m_benefits[5].color = benefitInfo.Colour;

        m_requires.text = string.Format(GameText.Get("STR_X_VIP_TOKENS_TO_UNLOCK"), CoreValues.Get().VIPBens[level].UnlockAt);
    }

    void Update()
    {
        if(m_highlighted)
        {
            // The timer wraps into 0..1, so the curve is sampled as a one-second loop; colours 0
            // and 1 are the ends of the blend.
            m_highlightTimer += Time.deltaTime;
            if(m_highlightTimer > 1.0f)
                m_highlightTimer -= 1.0f;

            float interpolation = m_highlightinFadeCurve.Evaluate(m_highlightTimer);
            m_title.color = Color.Lerp(m_highlightingColors[0], m_highlightingColors[1], interpolation);
        }
    }

    private string MultiplierToPercentageString(float value)
    {
        // Rounds to a whole percent and subtracts 100: 1.25 gives (int)125.5 - 100 = 25, while 1.0
        // gives 0 and shows "-".
        int crateBoostPercentage = (int)(value * 100.0f + 0.5f) - 100;

        
        if(crateBoostPercentage == 0)
        {
            return "-";
        }
        else
        {
            return string.Format(GameText.Get("STR_PLUS_PERCENTAGE"), crateBoostPercentage);
        }
    }

    private string GetSpecialBenefitString(int level, bool loyaltyCrates)
    {
        UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();

        // Uses the first unlock definition tied to this tier.
        UnlockDef gear = unlockDefs.UnlockDefList.Find(x => x.m_vip == level);
        
        string resultString = "-";

        if (gear != null)
        {
            if (resultString == "-")
                resultString = GameText.Get("STR_COLOR_AURIC_ARMOUR_GOLD");
            else
                resultString += GameText.Get("STR_COLOR_AURIC_ARMOUR_GOLD");
        }

        // Loyalty crates go on a new line after any earlier text.
        if (loyaltyCrates)
        {
            if (resultString == "-")
                resultString = GameText.Get("STR_LOYALTY_CRATES");
            else
                resultString = resultString + "\n" + GameText.Get("STR_LOYALTY_CRATES");
        }

        return resultString;
    }

    private string GetPatrolBonusString(int increase, float regen)
    {
        string resultString = "-";

        // Each bonus present becomes one line; with none, "-" stays.
        if (increase > 0)
            resultString = string.Format(GameText.Get("STR_PLUS_X_PATROLS"), increase);
        
        // Only regen multipliers above 1 add a line, shown as a percentage via
        // MultiplierToPercentageString.
        if(regen > 1.0f)
        {
            if (resultString == "-")
                resultString = string.Format(GameText.Get("STR_PLUS_X_PATROL_REGEN"), MultiplierToPercentageString(regen));
            else
                resultString = resultString + "\n" + string.Format(GameText.Get("STR_PLUS_X_PATROL_REGEN"), MultiplierToPercentageString(regen));
        }

        return resultString;
    }

    private string GetCraftingBonusString(int craftingSlots, float craftingSpeed)
    {
        string resultString = "-";

        // A speed above 1 comes first, and extra slots follow it on a new line.
        if(craftingSpeed > 1.0f)
            resultString = string.Format(GameText.Get("STR_CRAFTING_SPEED"), MultiplierToPercentageString(craftingSpeed));

        if(craftingSlots > 0)
        {
            if (resultString == "-")
                resultString = string.Format(GameText.Get("STR_ADDITIONAL_CRAFTING_SLOT"), craftingSlots);
            else
                resultString = resultString + "\n" + string.Format(GameText.Get("STR_ADDITIONAL_CRAFTING_SLOT"), craftingSlots);
        }

        return resultString;
    }

    /// <summary>
    /// Lets a caller override the visibility that Refresh set for the requirement text.
    /// </summary>
    public void ShowRequirement(bool show)
    {
        m_requires.gameObject.SetActive(show);
    }
}
