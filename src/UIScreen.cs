/*
 * Screen base class with per-screen flags for the currency bar, in-game banners and camera
 * rotation. It shows the currency bar on entry and hides it on exit unless the next screen also
 * uses it.
 */
using UnityEngine;

public class UIScreen : PTUIScreen
{
	[SerializeField]
	private bool UsesCurrencyBar = false;

	[SerializeField]
	private bool UsesInGameUIBanners = false;

    [SerializeField]
    private bool AllowCameraRotation = true;

	public void GoToScreen(string strScreenID)
	{
		PTUIScreenManager.ActivateScreen(strScreenID, PTUIScreenActivate.Normal);
    }

	public bool UsesBanners()
	{
		return UsesInGameUIBanners;
	}

	protected void EnableCurrencyBar(bool enable)
	{
		UsesCurrencyBar = enable;
	}

	public override void InternalInit()
	{
		base.InternalInit();
	}

	
	public override void InternalEnter(PTUIScreenActivate eScreenActivate)
	{
		base.InternalEnter(eScreenActivate);

		if (UsesCurrencyBar)
		{
			UICurrencyBar.GetInstance().Show();
		}
	}
	
	public override void InternalBeginExit(PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen)
	{
		UIScreen uiNextScreen = nextScreen as UIScreen;

		// A next screen that is null or not a UIScreen counts as not using the bar, so the bar is
		// hidden.
		if (uiNextScreen == null || uiNextScreen.UsesCurrencyBar == false)
		{
			UICurrencyBar.GetInstance().Hide(false);
		}

		base.InternalBeginExit(eScreenActivate, nextScreen);
	}

	/// <summary>
	/// True only while no dialog is active or queued, this screen is Active, and the screen
	/// manager's next screen is this one.
	/// </summary>
	public virtual bool IdleOnCurrentScreen
	{
		get
		{
			if (PTUIDialogManager.IsDialogActiveOrQueued() || m_eScreenState != PTUIScreenState.Active)
			{
				return false;
			}
			
			if (PTUIScreenManager.GetInstance().GetNextScreen() != this)
			{
				return false;
			}

			return true;
		}
	}

    public bool IsCameraRotationAllowed()
    {
        return AllowCameraRotation;
    }
}
