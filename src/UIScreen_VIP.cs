/*
 * Shows VIP status. Below the top level and without a new promotion, it shows an upsell with yes
 * and no buttons; otherwise it shows a thank-you with OK. During the upsell the message cycles
 * through three tips every ten seconds of real time, rewritten each frame so the token count stays
 * current. Exit clears the new-VIP flag, while Back or OK first asks daily rewards to show again
 * if that flag is still set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_VIP : UIFrontEndScreen
{
	[SerializeField]
	private PTTextMeshPro m_title;

	[SerializeField]
	private PTTextMeshPro m_message;

	[SerializeField]
	private PTTextMeshPro m_collected;

	[SerializeField]
	private PTUIScreenButton m_yesButton;

	[SerializeField]
	private PTUIScreenButton m_noButton;

	[SerializeField]
	private PTUIScreenButton m_okButton;

	[SerializeField]
	private VIPBenefitsList[] m_benefitsLists;

	[SerializeField]
	private Image m_vipIconBG;

	private const float TipTimer = 10f;

	private float m_timer;

	private bool m_displayNewVIP;

	private int m_currentVIPLevel;

	private int m_tipIndex = 1;

	private const int NUMBER_TIPS = 3;

	public override void Enter()
	{
		UIActions.GetInstance().StoreScreenPriorToVIP();
		m_currentVIPLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
		m_displayNewVIP = GameData.GetInstance().GetPlayerData().GetNewVIP();
		// VIPBens.Count - 1 is the top level; with four entries, levels run from 0 to 3, and level
		// 3 gets the LAST title.
		if (!m_displayNewVIP && m_currentVIPLevel < CoreValues.Get().VIPBens.Count - 1)
		{
			int nextVIPLevel = m_currentVIPLevel + 1;
			m_title.text = GameText.Get("STR_BECOME_A_VIP_" + nextVIPLevel);
			m_message.text = GetCyclingTipString(m_currentVIPLevel);
			m_yesButton.gameObject.SetActive(value: true);
			m_noButton.gameObject.SetActive(value: true);
			m_okButton.gameObject.SetActive(value: false);
		}
		else
		{
			if (m_currentVIPLevel == CoreValues.Get().VIPBens.Count - 1)
			{
				m_title.text = GameText.Get("STR_YOU_ARE_A_VIP_LAST");
			}
			else
			{
				m_title.text = GameText.Get("STR_YOU_ARE_A_VIP_" + m_currentVIPLevel);
			}
			m_message.text = GameText.Get("STR_VIP_THANKS");
			m_yesButton.gameObject.SetActive(value: false);
			m_noButton.gameObject.SetActive(value: false);
			m_okButton.gameObject.SetActive(value: true);
		}
		for (int i = 0; i < m_benefitsLists.Length; i++)
		{
			m_benefitsLists[i].Refresh(i + 1);
		}
		m_collected.text = string.Format(GameText.Get("STR_X_COLLECTED"), GameData.GetInstance().GetPlayerData().GetVIPTokens());
		base.Enter();
		// The tip timer starts at a full ten seconds on each entry.
		m_timer = TipTimer;
	}

	public override void Exit()
	{
		GameData.GetInstance().GetPlayerData().ClearNewVIP();
		base.Exit();
	}

	public void UI_PlayerHitsBackOrOK()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		// The flag is read here; Exit clears it.
		if (playerData.GetNewVIP())
		{
			DailyRewards.GetInstance().RequestReshowDialogImmediately();
		}
		PTUIScreenManager.GoBackToPreviousScreen();
	}

	public void ShowBenefitDetailsDialog(int benefit)
	{
		UIDialog_VIPBenefit uIDialog_VIPBenefit = (UIDialog_VIPBenefit)PTUIDialogManager.GetListedDialog("UIDialog_VIPBenefit");
		uIDialog_VIPBenefit.SetUp(benefit);
		PTUIDialogManager.QueueDialog(uIDialog_VIPBenefit, PTUIDialogManager.BackgroundMode.Blur);
	}

	private void Update()
	{
		m_timer -= RealTime.deltaTime;
		if (m_timer <= 0f)
		{
			// Adding the period rather than resetting keeps any overshoot, and the tip index
			// cycles 1, 2, 3, 1.
			m_timer += TipTimer;
			m_tipIndex++;
			if (m_tipIndex > NUMBER_TIPS)
			{
				m_tipIndex = 1;
			}
		}
		if (!m_displayNewVIP && m_currentVIPLevel < CoreValues.Get().VIPBens.Count - 1)
		{
			m_message.text = GetCyclingTipString(m_currentVIPLevel);
		}
	}

	private string GetCyclingTipString(int currentVIPLevel)
	{
		string result = string.Empty;
		switch (m_tipIndex)
		{
		case 1:
		{
			int nextVIPLevel = currentVIPLevel + 1;
			// Tokens still needed come from the next level's UnlockAt minus the tokens held; for
			// example, 50 - 35 shows 15.
			int tokensNeeded = CoreValues.Get().VIPBens[nextVIPLevel].UnlockAt - GameData.GetInstance().GetPlayerData().GetVIPTokens();
			result = string.Format(GameText.Get("STR_X_TO_UNLOCK_LOYALTY"), tokensNeeded);
			break;
		}
		case 2:
			if (currentVIPLevel == 0)
			{
				result = GameText.Get("STR_UNLOCK_ANYIAP");
			}
			else
			{
				result = GameText.Get("STR_UNLOCK_SOONER");
			}
			break;
		case 3:
			result = GameText.Get("STR_UNLOCK_BENEFITS");
			break;
		}
		// Any tip index outside 1 to 3 returns an empty string.
		return result;
	}
}
