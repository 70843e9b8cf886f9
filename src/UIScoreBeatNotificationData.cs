/// <summary>
/// Holds a friend and level or challenge ids until SetUpNotification fills the
/// UIScoreBeatNotification. A non-null level name selects the level overload; otherwise the
/// periodic overload is used, with the challenge id as its localisation key.
/// </summary>
public class UIScoreBeatNotificationData : PTUINotificationData
{
	private bool m_hasSubTitle;

	private string m_strLevelYouBeatThemOn;

	private string m_strLevelChallengeId;

	private BackEndFriend m_friend;

	public UIScoreBeatNotificationData(PTUINotification notification, BackEndFriend friend, string strLevelYouBeatThemOn, string strLevelChallengeId) : base(notification)
	{
		this.m_strLevelYouBeatThemOn = strLevelYouBeatThemOn;
		this.m_strLevelChallengeId = strLevelChallengeId;
		this.m_friend = friend;
		this.m_hasSubTitle = (strLevelYouBeatThemOn != null);
	}

	public override void SetUpNotification()
	{
		// The as-cast yields null for any other notification type.
		UIScoreBeatNotification uIScoreBeatNotification = this.GetNotification() as UIScoreBeatNotification;
		if (this.m_hasSubTitle)
		{
			uIScoreBeatNotification.SetUp(this.m_strLevelYouBeatThemOn, this.m_strLevelChallengeId, this.m_friend);
		}
		else
		{
			uIScoreBeatNotification.SetUp(this.m_strLevelChallengeId, this.m_friend);
		}
	}
}
