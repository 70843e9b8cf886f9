/*
 * Picks a crafting recipe for a set of inventory items and turns the chosen ingredients into
 * crafting parameters. FindBest scores every recipe in the CoreValues recipe list with Evaluate
 * and keeps the top one. ParseIngredients or SetIngredients then fill m_ingredients, which
 * CalculateParams reads to derive level, quality, critical chance, stat bias, cost and time.
 * CalculateParams must run after the ingredients are set, since it counts filled slots up to the
 * first null. CreateItem takes the resulting Parameters, rolls the critical-craft upgrade and asks
 * the item generator for the finished item.
 */
using System;
using System.Collections.Generic;

public class CraftingRecipe
{
    public class SubTypeCount
    {
        public ItemSubType SubType;
        public int Count;
    }

    public class QualityCount
    {
        public ItemQuality Quality;
        public int Count;
    }

    public class NamedItemCount
    {
        public string ItemNameStrID;
        public int Count;
    }
    
    private float CostMultiplier;       // variable no longer used, but kept as legacy comment in balancing sheet
    private float SubTypeMultiplier;    // variable no longer used, but kept as legacy comment in balancing sheet
    private float LevelMultiplier;      // variable no longer used, but kept as legacy comment in balancing sheet
    private float QualityMultiplier;    // variable no longer used, but kept as legacy comment in balancing sheet

    public List<SubTypeCount> SubTypes;
    public List<QualityCount> Qualities;
    public List<NamedItemCount> NamedItems;

    /// <summary>
    /// The constructor allocates six slots; entries are read in order and the first null ends the
    /// ingredient list for CalculateParams and CalculateStatBias.
    /// </summary>
    private Ingredient[] m_ingredients;

    public CraftingRecipe()
    {
        m_ingredients = new Ingredient[6];
    }

    /// <summary>
    /// Scores a recipe by how many ingredients match each listed subtype, quality and named item.
    /// It returns 0 as soon as any entry has fewer matches than its own required Count.
    /// An empty list adds nothing.
    /// </summary>
    private int Evaluate(List<InventoryItem> ingredients)
    {
        var returnVal = 0;

        for (int SubTypeLoop = 0; SubTypeLoop < SubTypes.Count; ++SubTypeLoop)
        {
            // One ingredient can match several entries at once, such as a subtype entry and a
            // quality entry, so it is counted once per entry and the score can exceed the number
            // of ingredients.
            var matches = ingredients.FindAll(x => x.GetSubType() == SubTypes[SubTypeLoop].SubType);
            if (matches.Count < SubTypes[SubTypeLoop].Count)
            {
                return 0;
            }

            // Every match counts, not just the required ones: an entry needing two with five
            // present adds 5.
            returnVal += matches.Count;
        }

        for (int QualityLoop = 0; QualityLoop < Qualities.Count; ++QualityLoop)
        {
            var matches = ingredients.FindAll(x => x.GetQuality() == Qualities[QualityLoop].Quality);
            if (matches.Count < Qualities[QualityLoop].Count)
            {
                return 0;
            }

            returnVal += matches.Count;
        }

        for (int NamedItemLoop = 0; NamedItemLoop < NamedItems.Count; ++NamedItemLoop)
        {
            var matches = ingredients.FindAll(x => x.ContainsName(NamedItems[NamedItemLoop].ItemNameStrID));
            if (matches.Count < NamedItems[NamedItemLoop].Count)
            {
                return 0;
            }

            returnVal += matches.Count;
        }

        return returnVal;
    }

    /// <summary>
    /// Ties keep the earlier recipe because the comparison is strict, and since bestScore starts at
    /// -1 the first recipe is chosen even when every score is 0; null comes back only when the
    /// recipe list is empty.
    /// </summary>
    public static CraftingRecipe FindBest(List<InventoryItem> ingredients)
    {
        CraftingRecipe bestRecipe = null;
        int bestScore = -1;
        foreach (CraftingRecipe recipe in CoreValues.Get().CrRe)
        {
            int score = recipe.Evaluate(ingredients);
            if (score > bestScore)
            {
                bestScore = score;
                bestRecipe = recipe;
            }
        }

        return bestRecipe;
    }

    /// <summary>
    /// Copies each item into an Ingredient snapshot in list order and nulls the remaining slots up
    /// to six, so a shorter list leaves no stale ingredients from an earlier call.
    /// </summary>
    public void ParseIngredients(List<InventoryItem> ingredientItems)
    {
        int i = 0;
        for (; i < ingredientItems.Count; ++i)
        {
            m_ingredients[i] = new Ingredient(ingredientItems[i]);
        }

        for (; i < 6; ++i)
        {
            m_ingredients[i] = null;
        }
    }

    /// <summary>
    /// Replaces the whole array with the list's contents, so the array length follows the list
    /// instead of staying at six; a null entry still ends the ingredient count.
    /// </summary>
    public void SetIngredients(List<Ingredient> ingredients)
    {
        m_ingredients = ingredients.ToArray();
    }

    /// <summary>
    /// Snapshot of an ingredient's level, quality and per-stat biases that the parameter
    /// calculations read.
    /// </summary>
    public class Ingredient
    {
        public int Level;
        public ItemQuality Quality;
        public float[] StatBiases;
        /// <summary>
        /// A default ingredient is level 1, Common, with a neutral bias of 1 on each of the five
        /// stats.
        /// </summary>
        public Ingredient()
        {
            Level = 1;
            Quality = ItemQuality.Common;
            StatBiases = new float[5];
            for (int i = 0; i < 5; i++)
            {
                StatBiases[i] = 1f;
            }
        }
      
        // Parse item ingredients
        public Ingredient(InventoryItem item)
        {
            Level = item.GetStats().m_iLevel;
            Quality = item.GetQuality();
            StatBiases = item.GetStats().GetStatBiases();
        }
    }

    /// <summary>
    /// Result of CalculateParams, consumed by CreateItem; CreateItem can raise m_quality in place
    /// when the critical roll succeeds.
    /// </summary>
    public class Parameters
    {
        /// <summary>
        /// Five weights, one per quality index, that DetermineCost and DetermineTime use to blend
        /// per-quality costs and times.
        /// </summary>
        public float[] m_percentages;
        public ItemQuality m_quality;
        public float m_chanceOfCriticalCraft;
        public int m_minGearScore;
        public int m_level;
        public ItemSlot m_slot;
        public ItemSubType m_subType;
        public int m_softCost;
        public int m_hardCost;
        public int m_timeInSeconds;
        public char m_bias;
        /// <summary>
        /// Index into the cost penalty bands, set only when the gear score falls short of the
        /// requirement; otherwise it keeps its default of 0.
        /// </summary>
        public int m_costRampBand;
        public bool m_wasCappedByForgeTier;
    }
    
    /// <summary>
    /// Works in a fixed order: level, quality, shortfall adjustments, forge-tier clamp, quality
    /// distribution, stat bias, then cost and time; cost and time depend on the final level and
    /// distribution, so they must come last.
    /// </summary>
    public Parameters CalculateParams(ItemSubType subType, float requiredGearScore)
    {
        Parameters parameters = new Parameters();
        CBV CrBase = CoreValues.Get().CrBase;

        ItemSlot slot = WargearDatabase.GetInstance().GetItemDef(subType).slot;

        // Counts filled slots up to the first null; this count indexes the Mods and CostMods
        // tables, so those tables need an entry for every possible count.
        int numIngredients = 0;
        for (; numIngredients < m_ingredients.Length; ++numIngredients)
        {
            if (m_ingredients[numIngredients] == null)
            {
                break;
            }
        }

        float LevelBoosting = CrBase.Mods[numIngredients];
        float CostBoosting = CrBase.CostMods[numIngredients];

        int LevelSum = 0;
        float LevelMean = 0.0f;
        float LevelMin = float.MaxValue, LevelMax = float.MinValue;
        for (int StackLoop = 0; StackLoop < numIngredients; ++StackLoop)
        {
            int Level = m_ingredients[StackLoop].Level;
            LevelSum += Level;
            if (Level < LevelMin)
            {
                LevelMin = (float)Level;
            }
            if (Level > LevelMax)
            {
                LevelMax = (float)Level;
            }
        }
        LevelMean = (float)LevelSum / numIngredients;
        // Example: levels 10 and 20 with a boost of 2 give min 10, max 20 and mean 15, so 0.5 + 20
        // + 20/15 is about 21.83, truncated to 21; adding 0.5 before the cast rounds to nearest.
        int targetGearLevel = (int)(0.5f + LevelMax + ((LevelBoosting * LevelMin) / LevelMean));

        int GearLevelCap = GameDataLevelling.GetPlayerLevelCap();

        // Caps at the player level cap before anything reads m_level.
        if (targetGearLevel > GearLevelCap)
        {
            targetGearLevel = GearLevelCap;
        }

        parameters.m_level = targetGearLevel;

        float qualityPoints = 0.0f;
        for (int StackLoop = 0; StackLoop < numIngredients; ++StackLoop)
        {
            int Quality = (int)m_ingredients[StackLoop].Quality;
            float LevelDelta = (float)m_ingredients[StackLoop].Level;
            // Each ingredient's quality points are weighted by its level relative to the highest
            // ingredient level, so a level 10 item beside a level 20 one contributes half its
            // quality's points.
            float WeightedDelta = LevelDelta / LevelMax;
            qualityPoints += WeightedDelta * CrBase.QPs[Quality];
        }

        // Sets m_quality and m_chanceOfCriticalCraft from the points; recalculated below if the
        // gear score falls short.
        CalculateQuality(parameters, qualityPoints);

        int playerForgeTier = GameData.GetInstance().GetCraftingData().GetCraftingLevel();
        int maxGearLevel = CoreValues.Get().FacilityGL[playerForgeTier];
        
        // Gear score of the unadjusted level and quality, compared with the requirement to decide
        // whether the shortfall path runs.
        int bestGearScore = InventoryItem.CalcGearScore(parameters.m_level, parameters.m_quality);

        // If the player's QC or forge tier cannot satisfy the required GS, penalise the cost exponentially, and
        // potentially suppress quality and level.
        float costModifier = 0.0f;
        float penaltyMultiplier = 1.0f;
        if (bestGearScore < requiredGearScore)
        {
            // Example: required 200 and best 150 give a shortfall of 0.25, so the quality points
            // are scaled to 75 percent and the quality is recalculated.
            float shortfallPercentage = (requiredGearScore - bestGearScore) / requiredGearScore;
            float suppressionPercentage = 1 - shortfallPercentage;
            
            qualityPoints *= suppressionPercentage;
            CalculateQuality(parameters, qualityPoints);

            // suppress quality to min required
            while (parameters.m_quality < ItemQuality.Artifact)
            {
                // Steps the quality up while even the item level cap at this quality gives a gear
                // score below the requirement; each step multiplies the penalty by QRampPen, and
                // the loop stops at Artifact.
                var chanceForReachingThisQuality = InventoryItem.CalcGearScore(GameDataLevelling.GetItemLevelCap(), parameters.m_quality);
                if (requiredGearScore <= chanceForReachingThisQuality)
                {
                    break;
                }

                ++parameters.m_quality;
                penaltyMultiplier *= CrBase.QRampPen;
            }

            // suppress level to min required
            while (bestGearScore < requiredGearScore && parameters.m_level < GearLevelCap)
            {
                // Raises the level one step at a time until the gear score meets the requirement,
                // the level reaches the player level cap, or the next level would pass the forge
                // tier's maximum.
                int newLevel = parameters.m_level + 1;
                int newGS = InventoryItem.CalcGearScore(newLevel, parameters.m_quality);
                
                if (newLevel > maxGearLevel) // cannot exceed forge tier cap
                {
                    break;
                }

                parameters.m_level = newLevel;
                bestGearScore = newGS;
            }

            //Work out which penalty level should be applied based on the size of the shortfall.
            int costBands = CrBase.CPens.Length;
            // Defaults to the last band; the loop picks the first earlier band whose threshold is
            // at least the shortfall. Example: bands 0.1, 0.3 and 1.0 with a shortfall of 0.25
            // choose band 1.
            parameters.m_costRampBand = costBands - 1;
            for (int i = 0; i < costBands - 1; ++i)
            {
                if (shortfallPercentage <= CrBase.CPens[i].Band)
                {
                    parameters.m_costRampBand = i;
                    break;
                }
            }
            float shortfallMultiplier = CrBase.CPens[parameters.m_costRampBand].Mult;

            // Applied later as a fraction on top of cost, so 0.5 raises soft and hard cost by
            // half; quality steps taken above enlarge it through penaltyMultiplier.
            costModifier = (shortfallMultiplier * shortfallPercentage) * CrBase.CPenMult * penaltyMultiplier;
        }

        // check forge tier cap again before setting minimum gear score
        parameters.m_level = UnityEngine.Mathf.Min(parameters.m_level, maxGearLevel);
        // Recomputed after the clamp so the minimum gear score reflects the level that will
        // actually be crafted.
        bestGearScore = InventoryItem.CalcGearScore(parameters.m_level, parameters.m_quality);
        parameters.m_minGearScore = bestGearScore;
            
        parameters.m_percentages = new float[5];
        parameters.m_percentages[0] = 0.0f;
        parameters.m_percentages[1] = 0.0f;
        parameters.m_percentages[2] = 0.0f;
        parameters.m_percentages[3] = 0.0f;
        parameters.m_percentages[4] = 0.0f;
        // Splits the weight between the base quality and the next one by the critical chance:
        // quality 1 with a 0.3 chance gives index 1 weight 0.7 and index 2 weight 0.3, while
        // quality 4 and above puts all weight on index 4.
        if ((int)parameters.m_quality < 4) {
            int prob_quality = (int)parameters.m_quality;
            parameters.m_percentages[prob_quality] = 1 - parameters.m_chanceOfCriticalCraft;
            parameters.m_percentages[prob_quality+1] = parameters.m_chanceOfCriticalCraft;
        } else {
            parameters.m_percentages[4] = 1.0f;
        }

        parameters.m_slot = slot;
        parameters.m_subType = subType;
        
        // Passes the member array, so the stat bias reads the same ingredients counted above.
        CalculateStatBias(parameters, m_ingredients);

        // CostBoosting comes from the ingredient count, and costModifier stays 0 unless there was
        // a shortfall.
        DetermineCost(parameters.m_level, parameters, CostBoosting, costModifier);
        DetermineTime(parameters.m_level, parameters);

        return parameters;
    }
    
    /// <summary>
    /// Rolls once between 0 and 1; a roll below the critical chance raises a quality under Artifact
    /// by one step and flags the current pipeline, changing the passed parameters as a side effect.
    /// </summary>
    public static InventoryItem CreateItem(Parameters parameters)
    {
        WargearItemDef itemDef = WargearDatabase.GetInstance().GetItemDef(parameters.m_subType);

        var randomNumber = UnityEngine.Random.Range(0.0f, 1.0f);
        if (parameters.m_quality < ItemQuality.Artifact)
        {
            ItemQuality higherQuality = parameters.m_quality+1;
            if (randomNumber < parameters.m_chanceOfCriticalCraft)
            {
                parameters.m_quality = higherQuality;
                GameData.GetInstance().GetCraftingData().GetCurrentlySelectedPipeline().SetQualityHigherThanExpected(true);
            }
        }

        // The generator receives the possibly upgraded quality, the level and the bias character
        // from CalculateStatBias.
        InventoryItem returnItem = GameData.GetInstance().GetItemGenerator().GenerateItem(parameters.m_slot, parameters.m_quality, parameters.m_level, itemDef.subType, null, parameters.m_bias, false);
        returnItem.SetSatisfiesMissionEntryConditions(true);
        return returnItem;
    }
    
    private void CalculateQuality(Parameters craftingParams, float qualityPoints)
    {
        CBV CrBase = CoreValues.Get().CrBase;

        // The last index whose threshold the points reach becomes the quality; if none is reached,
        // the starting value of Artifact stays.
        ItemQuality closestQuality = ItemQuality.Artifact;
        for (int i = 0; i < CrBase.QTs.Length; ++i)
        {
            if (qualityPoints >= CrBase.QTs[i])
            {
                closestQuality = (ItemQuality)i;
            }
        }

        int qualityLow = UnityEngine.Mathf.Clamp((int)closestQuality, 0, (int)ItemQuality.Artifact);
        int qualityHigh = UnityEngine.Mathf.Clamp((int)closestQuality + 1, 0, (int)ItemQuality.Artifact);

        // The critical chance is how far the points lie between this quality's threshold and the
        // next; thresholds 10 and 20 with 15 points give 0.5. Threshold index 0 counts as zero,
        // and at Artifact there is no next quality, so the chance is 0.
        if (qualityLow != qualityHigh)
        {
            float qualityPointLow = qualityLow != 0 ? CrBase.QTs[qualityLow] : 0.0f;
            float qualityPointHigh = qualityHigh != 0 ? CrBase.QTs[qualityHigh] : 0.0f;

            craftingParams.m_chanceOfCriticalCraft = UnityEngine.Mathf.Clamp01((qualityPoints - qualityPointLow) / (qualityPointHigh - qualityPointLow));
        }
        else
        {
            craftingParams.m_chanceOfCriticalCraft = 0.0f;
        }
        craftingParams.m_quality = closestQuality;
    }

    // This function is not used anymore
    private float CalculateQualityChance(float targetGearLevel, float minTarget, float maxTarget, float meanTarget)
    {
        float qualityChance = 0.0f;
        if (targetGearLevel > minTarget && targetGearLevel <= maxTarget)
        {
            if (qualityChance < meanTarget)
            {
                qualityChance = 2.0f * (targetGearLevel - minTarget) / (maxTarget - minTarget);
            }
            else
            {
                qualityChance = 2.0f - (targetGearLevel / meanTarget);
                if (qualityChance < 0.0f)
                {
                    qualityChance = 0.0f;
                }
            }
        }

        return qualityChance;
    }

    private void DetermineCost(int targetGearLevel, Parameters parameters, float costBoost, float costPenaltyMultiplier)
    {
        CBV CrBase = CoreValues.Get().CrBase;

        // Both cost tables are indexed by level minus one, so the level must be at least 1 and
        // within the tables.
        float baseSC = CrBase.SCG[targetGearLevel - 1];
        float baseHC = CrBase.HCG[targetGearLevel - 1];

        float scCanBases = baseSC * CrBase.QCMs[0].S;
        float scComBases = baseSC * CrBase.QCMs[1].S;
        float scRarBases = baseSC * CrBase.QCMs[2].S;
        float scEpiBases = baseSC * CrBase.QCMs[3].S;
        float scArtifacts = baseSC * CrBase.QCMs[4].S;

        float hcCanBases = baseHC * CrBase.QCMs[0].H;
        float hcComBases = baseHC * CrBase.QCMs[1].H;
        float hcRarBases = baseHC * CrBase.QCMs[2].H;
        float hcEpiBases = baseHC * CrBase.QCMs[3].H;
        float hcArtifacts = baseHC * CrBase.QCMs[4].H;

        // Blends the five per-quality costs by the weights in m_percentages.
        float cumulativeSC = parameters.m_percentages[(int)ItemQuality.Common] * scCanBases;
        cumulativeSC += parameters.m_percentages[(int)ItemQuality.Rare] * scComBases;
        cumulativeSC += parameters.m_percentages[(int)ItemQuality.Epic] * scRarBases;
        cumulativeSC += parameters.m_percentages[(int)ItemQuality.Legendary] * scEpiBases;
        cumulativeSC += parameters.m_percentages[(int)ItemQuality.Artifact] * scArtifacts;

        float cumulativeHC = parameters.m_percentages[(int)ItemQuality.Common] * hcCanBases;
        cumulativeHC += parameters.m_percentages[(int)ItemQuality.Rare] * hcComBases;
        cumulativeHC += parameters.m_percentages[(int)ItemQuality.Epic] * hcRarBases;
        cumulativeHC += parameters.m_percentages[(int)ItemQuality.Legendary] * hcEpiBases;
        cumulativeHC += parameters.m_percentages[(int)ItemQuality.Artifact] * hcArtifacts;

        cumulativeSC = cumulativeSC * costBoost;
        cumulativeHC = cumulativeHC * costBoost;

        // Adds the shortfall penalty as a fraction of the boosted cost.
        cumulativeSC += (cumulativeSC * costPenaltyMultiplier);
        cumulativeHC += (cumulativeHC * costPenaltyMultiplier);

        // Costs never drop below 1 and are truncated to whole units.
        parameters.m_softCost = (int)UnityEngine.Mathf.Max(1, cumulativeSC);
        parameters.m_hardCost = (int)UnityEngine.Mathf.Max(1, cumulativeHC);
    }

    private void DetermineTime(int targetGearLevel, Parameters parameters)
    {
        CBV CrBase = CoreValues.Get().CrBase;

        float baseTM = CrBase.TM.S;

        // Time is based on the soft cost table for the level, scaled by TM.S and then by each
        // quality's time multiplier.
        float baseTime = baseTM * CrBase.SCG[targetGearLevel - 1];

        float tCanBase = baseTime * CrBase.QTMs[0].S;
        float tComBase = baseTime * CrBase.QTMs[1].S;
        float tRarBase = baseTime * CrBase.QTMs[2].S;
        float tEpiBase = baseTime * CrBase.QTMs[3].S;
        float tArtifact = baseTime * CrBase.QTMs[4].S;

        float cumulativeSC = parameters.m_percentages[(int)ItemQuality.Common] * tCanBase;
        cumulativeSC += parameters.m_percentages[(int)ItemQuality.Rare] * tComBase;
        cumulativeSC += parameters.m_percentages[(int)ItemQuality.Epic] * tRarBase;
        cumulativeSC += parameters.m_percentages[(int)ItemQuality.Legendary] * tEpiBase;
        cumulativeSC += parameters.m_percentages[(int)ItemQuality.Artifact] * tArtifact;

        int vipLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
        // Divides by the crafting speed benefit of the player's VIP level, so a value of 2 halves
        // the time; the result is floored at 1 second.
        cumulativeSC = cumulativeSC / CoreValues.Get().VIPBens[vipLevel].CrSp;

        parameters.m_timeInSeconds = (int)UnityEngine.Mathf.Max(1, cumulativeSC);
    }
    
    private void CalculateStatBias(Parameters parameters, Ingredient[] ingredients)
    {
        float[] biases = new float[5]; // 5 being enumerator length for stats
        
        // Sum all biases
        for (int i = 0; i < m_ingredients.Length; ++i)
        {
            // Sums each stat's bias over the filled slots, stopping at the first null.
            if (m_ingredients[i] == null)
            {
                break;
            }

            float[] ingredientBiases = ingredients[i].StatBiases;
            for (int j = 0; j < 5; ++j)
            {
                biases[j] += ingredientBiases[j];
            }
        }
        
        // Find highest biased stat and second highest bias
        float highestBias = 0.0f;
        int highestBiasIndex = 0;
        // The strict comparison keeps the first index on ties; if no sum is positive, index 0 is
        // chosen with a highest value of 0.
        for (int i = 0; i < 5; ++i)
        {
            if (biases[i] > highestBias)
            {
                highestBias = biases[i];
                highestBiasIndex = i;
            }
        }

        float secondHighestBias = 0.0f;
        for (int i =0; i < 5; ++i)
        {
            if (i != highestBiasIndex && biases[i] > secondHighestBias)
            {
                secondHighestBias = biases[i];
            }
        }


        // Check if a stat was biased by sufficient amount over second highest bias
        if (highestBias > CoreValues.Get().CrBase.SB * secondHighestBias)
        {
            // A bias is set only when the top sum exceeds SB times the runner-up: with SB 1.5,
            // sums 6 and 3 pass since 6 exceeds 4.5, while 6 and 5 do not.
            char[] BiasStrings = { 's', 't', 'c', 'd', 'X'}; // X == no bias
            parameters.m_bias = BiasStrings[highestBiasIndex];
        }
        else
        {
            // Char.MinValue marks that no single stat dominated.
            parameters.m_bias = Char.MinValue;
        }
    }
}
