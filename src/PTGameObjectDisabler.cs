/*
 * Shows or hides its GameObject every LateUpdate according to the flags set. The Facebook check
 * shows the object when Facebook is not blocked and hides it when it is. The region check shows it
 * only in the CN region. With enableOnInverse, both checks run and the region check, which comes
 * later, decides. The platform flags are applied last.
 */
using UnityEngine;

public class PTGameObjectDisabler : MonoBehaviour
{
	public bool disableOutsideChina;
	public bool disableFacebookBlocked;
	public bool enableOnInverse;
	public bool disableOnAndroid;
	public bool disableOnIOS;

	private void LateUpdate()
	{
		if (disableFacebookBlocked || enableOnInverse)
		{
			bool facebookBlocked = IsFacebookBlocked();

			// LateUpdate only runs while the object is active, so this re-enable matters only
			// after an earlier check in the same call has hidden it.
			if (!gameObject.activeSelf && !facebookBlocked)
			{
				gameObject.SetActive(true);
			}

			if (gameObject.activeSelf)
			{
				if (facebookBlocked)
				{
					gameObject.SetActive(false);
				}
			}
		}

		if (disableOutsideChina || enableOnInverse)
		{
			bool outsideChina = !"CN".Equals(ServerSettingsInterface.GetInstance().GetRegion());

			if (!gameObject.activeSelf && !outsideChina)
			{
				gameObject.SetActive(true);
			}

			if (gameObject.activeSelf)
			{
				if (outsideChina)
				{
					gameObject.SetActive(false);
				}
			}
		}

		// Always runs, so with disableOnAndroid set the object is hidden every frame on Android even after a
		// check above re-enabled it.
		if (gameObject.activeSelf && disableOnAndroid && Application.platform == RuntimePlatform.Android)
		{
			gameObject.SetActive(false);
		}

		if (gameObject.activeSelf && disableOnIOS && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			gameObject.SetActive(false);
		}
	}

	private bool IsFacebookBlocked()
	{
		string currentRegion = ServerSettingsInterface.GetInstance().GetRegion();

		bool inChina = "CN".Equals(currentRegion);
		bool playerLoggedIn = FB.IsLoggedIn;
		bool connectedToFBService = PTSocialBinding.IsSocialServiceConnected(PTSocialBinding.PTSocialService.Facebook);

		// Facebook counts as blocked only in CN, and only when the player is neither logged in nor
		// connected to the Facebook service.
		return inChina && !playerLoggedIn && !connectedToFBService;
	}
}
