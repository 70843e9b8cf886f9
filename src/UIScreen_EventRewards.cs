/*
 * Shows the active challenge's title, icon, banner and reward tier bar, and sends the player back
 * to Home as soon as the challenge stops being enterable. Only that forced return resets the
 * knight on Exit. A normal exit leaves the event knight for the details screen, which skips its
 * own knight setup when returning from here.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIScreen_EventRewards : UIFrontEndScreen
{
	[SerializeField] PTTextMeshPro					m_title;
	[SerializeField] PeriodicChallengeRewardTierBar	m_tierBar;

	[SerializeField] PTAutocroppedImage		m_bannerImage;
	[SerializeField] Image					m_eventIcon;

	private GameDataPeriodicChallengeBase m_periodicChallengeData;
	/// <summary>
	/// Set by Process just before the forced return, then cleared by Exit after the reset.
	/// </summary>
	bool m_bResetKnightOnExit = false;
	
	public override void Enter()
	{
		base.Enter();
		
        m_periodicChallengeData = GameData.GetInstance().GetActivePeriodicChallenge();
        m_tierBar.Init(m_periodicChallengeData
                      , highlightImmediately:true );
		
		m_title.text = m_periodicChallengeData.GetFormattedEventName();
		
		// icon
        m_eventIcon.sprite = UIEventIcons.GetInstance().GetSpriteFromRef(m_periodicChallengeData.GetChallengeData().m_ChallengeDef.ChallengeImage);
		
		// banner
		ChapterArtResource chapterArtRes = UIChapterArt.GetInstance().GetChapterArtResource_ForPerChallenge( m_periodicChallengeData.GetChallengeData().m_ChallengeState.Environment );
        // With no art resource, only the banner load is skipped; everything else is already set.
        if ( chapterArtRes == null )
        {
            return;
        }
		
		m_bannerImage.LoadAndAssignResource(chapterArtRes.ResourceName, chapterArtRes.AtlasMode, chapterArtRes.ImageAlignV_PeriodicChallenge);
	}
	
	public override void Exit()
	{
		base.Exit();
		
		if ( m_bResetKnightOnExit )
		{
			m_bResetKnightOnExit = false;
			FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null, true);
		}
	}
	
	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);

		// Checked every frame while the screen is shown.
		if (!CheckEventIsStillActive())
		{
			m_bResetKnightOnExit = true;
			UIActions.GetInstance().GoBackToScreen("Home");
		}
	}
	
	private bool CheckEventIsStillActive()
	{
		GameDataPeriodicChallengeBase pc = m_periodicChallengeData;
		
		if ( pc.IsChallengeEnterable())
		{
			return true;
		}

		return false;
	}
}
