/// <summary>
/// Tooltip for the periodic challenge button that explains why the challenge cannot be entered.
/// SetUpPositionAndText picks a reason, writes the matching localized string into the tooltip text
/// and always returns true. Reasons are checked in priority order: the feature still locked by
/// progress, then a back-end disconnection, then each blocked GSManager activation status, then the
/// default.
/// </summary>
public class UIPeriodicChallengeButtonToolTip : PTUIToolTip
{
	private enum EPCUnavailableReason 
	{
		Disconnected,
		ProcessingReward,
		BlockedByProgress,
		Cheater_Currency,
		Cheater_Jailbreak,
		Cheater_ReceiptValidation,
		Maintenance,
		Version,
		Default
	}

	/// <summary>
	/// Last reason chosen by SetUpPositionAndText.
	/// </summary>
	private EPCUnavailableReason m_reason = EPCUnavailableReason.Default;
	
	public override bool SetUpPositionAndText()
	{
		m_reason = GetPCUnavailableReason();
		m_text.text = GameText.Get(GetUnavailableTextID(m_reason));

		return true;
	}

	private EPCUnavailableReason GetPCUnavailableReason()
	{
		EPCUnavailableReason reason = EPCUnavailableReason.Default;

		// When the back end reports this lockout, the disconnection case is skipped even if not
		// logged in, leaving the activation status checks to decide.
		bool IsDomaBlockedByProgress = BackEnd.GetInstance().IsGameSparksLockedOut();

		// Checked first, so a player who has not unlocked the feature sees this reason even while
		// disconnected.
		if( !GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DailyChallenge) )
		{
			reason = EPCUnavailableReason.BlockedByProgress;
		}
		else if (!IsDomaBlockedByProgress && !BackEnd.GetInstance().IsGameSparksLoggedIn)
		{
			reason = EPCUnavailableReason.Disconnected;
		}

		else if (GSManager.ActivationStatus ==
						 GameSparksActivationStatus.Blocked_FromCurrencyCheating)
		{
			reason = EPCUnavailableReason.Cheater_Currency;
		}

		else if (GSManager.ActivationStatus ==
						 GameSparksActivationStatus.Blocked_FromJailBreakCheating)
		{	
			reason = EPCUnavailableReason.Cheater_Jailbreak;
		}

		else if (GSManager.ActivationStatus ==
						 GameSparksActivationStatus.Blocked_FromReceiptValidationCheating)
		{
			reason = EPCUnavailableReason.Cheater_ReceiptValidation;
		}

		else if (GSManager.ActivationStatus ==
						 GameSparksActivationStatus.Blocked_ServerMaintenance)
		{
			reason = EPCUnavailableReason.Maintenance;
		}

		else if (GSManager.ActivationStatus ==
						 GameSparksActivationStatus.Blocked_ClientTooOld)
		{
			reason = EPCUnavailableReason.Version;
		}
		else
		{
			reason = EPCUnavailableReason.Default;
		}

		return reason;
	}

	/// <summary>
	/// Each reason has its own text key; any unmatched value falls back to the default key.
	/// </summary>
	private string GetUnavailableTextID(EPCUnavailableReason reason )
	{
		string textID = string.Empty;
		switch( reason )
		{
			case EPCUnavailableReason.Disconnected:
				textID = "STR_TOOLTIP_PC_DISCONNECTED";
				break;

			case EPCUnavailableReason.ProcessingReward:
				textID ="STR_TOOLTIP_PC_PROCESSING_REWARDS";
				break;

			case EPCUnavailableReason.BlockedByProgress:
				textID = "STR_TOOLTIP_PC_BLOCKED_PROGRESS";
				break;
			// Cheaters  =======
			case EPCUnavailableReason.Cheater_Currency:
				textID = "STR_TOOLTIP_PC_CHEATER_CURRENCY";
				break;

			case EPCUnavailableReason.Cheater_Jailbreak:
				textID = "STR_TOOLTIP_PC_CHEATER_JAILBREAK";
				break;

			case EPCUnavailableReason.Cheater_ReceiptValidation:
				textID = "STR_TOOLTIP_PC_CHEATER_RECEIPTVALIDATION";
				break;

			case EPCUnavailableReason.Version:
				textID = "STR_TOOLTIP_PC_VERSION";
				break;

			case EPCUnavailableReason.Maintenance:
				textID = "STR_TOOLTIP_PC_MAINTENANCE";
				break;

			case EPCUnavailableReason.Default:
				textID = "STR_TOOLTIP_PC_DEFAULT";
				break;

			default:
				textID = "STR_TOOLTIP_PC_DEFAULT";
				break;
		}
		return textID;
	}
}
