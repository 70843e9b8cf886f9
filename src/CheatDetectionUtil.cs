/// <summary>
/// Says whether the player has been caught cheating, from the flags kept in the saved settings.
/// Each check hands back its flag as a count (1 when caught, else 0).
/// </summary>
public class CheatDetectionUtil
{
	private static CheatDetectionUtil s_instance = null;

	public static CheatDetectionUtil GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new CheatDetectionUtil();
		}
		return s_instance;
	}

	public bool IsPlayerAHardCurrencyCheater(out int hardCheatFlags)
	{
		return Check(GameData.GetInstance().GetSettings().PlayerHasEverCheatedHardCurrency, out hardCheatFlags);
	}

	public bool IsPlayerASoftCurrencyCheater(out int softCheatFlags)
	{
		return Check(GameData.GetInstance().GetSettings().PlayerHasEverCheatedSoftCurrency, out softCheatFlags);
	}

	public bool IsPlayerAJailbreakCheater(out int jailbreakCheatFlags)
	{
		return Check(GameData.GetInstance().GetSettings().PlayerHasEverCheatedJailbreak, out jailbreakCheatFlags);
	}

	public bool IsPlayerAReceiptValidationCheater(out int receiptCheatFlags)
	{
		return Check(GameData.GetInstance().GetSettings().PlayerHasEverCheatedReceiptValidation, out receiptCheatFlags);
	}

	/// <summary>
	/// Every check runs, so all four flags are filled in even when the first one already caught
	/// the player.
	/// </summary>
	public bool IsPlayerACheater(out int hardCheatFlags, out int softCheatFlags, out int revenueCheatFlags, out int jailbreakCheatFlags)
	{
		bool isCheater = IsPlayerAHardCurrencyCheater(out hardCheatFlags);
		isCheater |= IsPlayerASoftCurrencyCheater(out softCheatFlags);
		isCheater |= IsPlayerAReceiptValidationCheater(out revenueCheatFlags);
		isCheater |= IsPlayerAJailbreakCheater(out jailbreakCheatFlags);
		return isCheater;
	}

	private static bool Check(bool caught, out int flags)
	{
		flags = caught ? 1 : 0;
		return caught;
	}
}
