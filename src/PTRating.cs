using UnityEngine;


public class PTRating
{
	//memebers
	bool m_userHasRated;
	int m_userHasRefusedToRateCount;
	
	static PTRating m_instance;
	public static PTRating GetInstance()
	{
		if( m_instance == null )
		{
			m_instance = new PTRating();
			m_instance.Init();
		}
		return m_instance;
	}

	void Init()
	{
		m_userHasRated = GameData.GetInstance().GetSettings().PlayerHasRatedGameBefore;
		m_userHasRefusedToRateCount = GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameCount;
	}

	public bool HasUserRatedBefore()
	{
		return m_userHasRated;
	}
	
	public void GoToAppStorePage()
	{
		SetUserHasRated();
		//iPhone Code	
#if !UNITY_EDITOR
#if UNITY_ANDROID
		Prime31.EtceteraAndroid.openReviewPageInPlayStore( false );
#else
        Application.OpenURL(Constants.pt_AppStoreURL);
#endif
#endif		
	}
	
	void SetUserHasRated()
	{
		m_userHasRated = true;
		GameData.GetInstance().GetSettings().PlayerHasRatedGameBefore = true;
		//Force this one right away.
		GameData.GetInstance().RequestSaveGame();
    }

	public void OnUserDeclinedToRate()
	{
		m_userHasRefusedToRateCount+=1;
		GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameCount = m_userHasRefusedToRateCount;
		//Reset mission complete count so stats don't get out of whack.
		GameData.GetInstance().GetSettings().MissionCompletedCountSinceLastReviewGameDialogPrompted = 0;

        //Save game data requesting this setting.
        GameData.GetInstance().RequestSaveGame();
    }

    public void OnUserDeclinedToRateForever()
    {
        GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameForever = true;

        //Save game data requesting this setting.
        GameData.GetInstance().RequestSaveGame();
    }
}
