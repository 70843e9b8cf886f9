/*
 * Renders one day of a daily-reward calendar in one of two layouts. The dot layout shows each day
 * with its number, and the tile layout replaces the number with words such as "today's reward" or
 * "tomorrow". Both display methods activate the tile and toggle the backing and overlay objects
 * from the TimeStates value. Both then hand the reward to RewardView, or show a connect reminder
 * as a mystery reward when no reward instance is known. Most references are null-checked so a
 * prefab may leave them out, but RewardView is not, and in dot mode neither is DayTextParent.
 */
using UnityEngine;

public class DailyRewardTile : MonoBehaviour
{
	/// <summary>
	/// Unset and Past match few of the checks below: in tile mode both leave the today backing and
	/// claimed overlay hidden, skip the animations and hide the header.
	/// </summary>
	public enum TimeStates
	{
		Unset,
		Past,
		Today,
		TodayClaimed,
        Future,
        NextMilestone
	}

	private const string STR_DAY_X_MIXED_CASE = "STR_DAY_X_MCASE";
    private const string STR_CONNECT_REMINDER = "STR_DAILYREWARD_CONNECT_2";

    public GameObject SpecialBacking;

    public GameObject TodayBacking;

	public PTTweenerExtended[] NewRewardAnims;

	public GameObject ClaimedOverlay;

	public GameObject DayTextParent;
	public Color DayTextColor_Today = Color.white;
    public Color DayTextColor_Other = Color.white;

    public PTTextMeshPro DayText;

    public PTTextMeshPro HeaderText;

	public UIRewardView RewardView;

    /// <summary>
    /// In dot mode, Past and TodayClaimed both get the claimed overlay and Today and TodayClaimed
    /// both get the today backing, but only Today gets DayTextColor_Today.
    /// </summary>
    public void Display_DotMode(RewardInstance rewardInst, TimeStates state, int day, bool special)
	{
		gameObject.SetActive(true);
		DayTextParent.SetActive(true);

		if (SpecialBacking != null)
		{
			SpecialBacking.SetActive(special);
		}

		if (TodayBacking != null)
		{
			TodayBacking.SetActive(state == TimeStates.Today || state == TimeStates.TodayClaimed);
		}

		if (ClaimedOverlay != null)
		{
			ClaimedOverlay.SetActive(state == TimeStates.Past || state == TimeStates.TodayClaimed);	
		}

        if(DayText != null)
        {
            // The localised string is a format pattern filled with day as argument 0, so day 3
            // puts "3" in its placeholder.
            DayText.text = string.Format(GameText.Get(STR_DAY_X_MIXED_CASE), day);
            DayText.color = (state == TimeStates.Today) ? (DayTextColor_Today) : (DayTextColor_Other);
        }

        if (rewardInst != null)
        {
            RewardView.ShowReward(rewardInst);
        }
        else
        {
            RewardView.ShowMystery(GameText.Get(STR_CONNECT_REMINDER));
        }

        // Tints the special backing with the reward's colour but keeps the alpha the image already
        // had; this runs after RewardView has been given the reward.
        if (SpecialBacking != null)
        {
            var img = SpecialBacking.GetComponent<UnityEngine.UI.Image>();
            if (img != null)
            {
                var col = img.color;
                var alpha = col.a;
                img.color = RewardView.GetRewardColour();
                // Example: backing alpha 0.5 and reward colour (1, 0, 0, 1) give (1, 0, 0, 0.5).
                img.color = new Color(img.color.r, img.color.g, img.color.b, alpha);
            }

        }
    }
	
	/// <summary>
	/// Unlike dot mode, Past gets neither backing nor overlay here: the overlay is for TodayClaimed
	/// only and the today backing for Today only. skipAnimations makes even Today's reveal tweens
	/// jump straight to their end.
	/// </summary>
	public void Display_TileMode(RewardInstance rewardInst, TimeStates state, int day, bool skipAnimations)
	{
		gameObject.SetActive(true);

		if (TodayBacking != null)
		{
			TodayBacking.SetActive(state == TimeStates.Today);
		}

		if (ClaimedOverlay != null)
		{
			ClaimedOverlay.SetActive(state == TimeStates.TodayClaimed);
		}

		//Replacing the day in the arrow with special words.
		if (DayText != null && DayTextParent != null)
		{
			// Today and TodayClaimed hide the label because the header text covers them. Past and
			// Unset match no branch, so a reused tile keeps whatever label state it had.
			if (state == TimeStates.Today)
			{
				DayTextParent.gameObject.SetActive(false);
			}
			else if (state == TimeStates.TodayClaimed)
			{
				DayTextParent.gameObject.SetActive(false);
			}
			else if (state == TimeStates.Future)
			{
				//Tomorrow covers all future days, so it stops looking weird that tomorrow's reward is worth like 1000.
				DayTextParent.gameObject.SetActive(true);
				DayText.text = GameText.Get("STR_DAILYREWARD_TOMORROW");
			}
            else if (state == TimeStates.NextMilestone)
            {
                DayTextParent.gameObject.SetActive(true);
                DayText.text = string.Format(GameText.Get(STR_DAY_X_MIXED_CASE), day);
            }
        }

        if (NewRewardAnims != null)
        {
            // Each tween is either replayed or skipped, whatever state a reused tile left it in.
            for (int i = 0; i < NewRewardAnims.Length; i++)
            {
				if (state == TimeStates.Today && !skipAnimations)
                {
                    NewRewardAnims[i].RestartWithDelay(true);
                }
				else 
                {
                    NewRewardAnims[i].Skip();
                }
            }
        }

        if (HeaderText != null)
		{
            // The header is shown only for the two "today" states and hidden for all others.
            if (state == TimeStates.Today ||  state == TimeStates.TodayClaimed)
			{
				HeaderText.text = GameText.Get("STR_DAILYREWARD_TODAYSREWARD");

				HeaderText.gameObject.SetActive(true);
            }
            else
			{
                HeaderText.gameObject.SetActive(false);
			}
        }

        // Same fallback as dot mode: a null reward shows the connect reminder as a mystery.
        if (rewardInst != null)
        {
            RewardView.ShowReward(rewardInst);
        }
        else
        {
            RewardView.ShowMystery(GameText.Get(STR_CONNECT_REMINDER));
        }
	}

    /// <summary>
    /// Either display method reactivates the object, so Hide needs no matching Show.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
