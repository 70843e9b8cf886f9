using UnityEngine;

/// <summary>
/// Android permission checks through the current activity. Elsewhere than on Android no
/// permission is needed, so every one reads as allowed.
/// </summary>
public static class PTAndroid
{
	public enum PermissionState
	{
		Invalid,
		NotKnown,
		Allowed,
		Denied,
		NotAllowed
	}

	private const int k_permissionGranted = 0;
	private const string k_strAskedKeyPrefix = "PTAndroid.Asked.";

	/// <summary>
	/// NotKnown until the first request has been answered (ClearFirstTimePermissionState);
	/// afterwards a refusal is Denied while the system will still ask, else NotAllowed.
	/// </summary>
	public static PermissionState GetPermissionState(string strPermission)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return PermissionState.Allowed;
		}

		using (AndroidJavaObject activity = GetActivity())
		{
			if (activity == null)
			{
				return PermissionState.Invalid;
			}
			if (activity.Call<int>("checkSelfPermission", strPermission) == k_permissionGranted)
			{
				return PermissionState.Allowed;
			}
			if (PlayerPrefs.GetInt(k_strAskedKeyPrefix + strPermission, 0) == 0)
			{
				return PermissionState.NotKnown;
			}
			if (activity.Call<bool>("shouldShowRequestPermissionRationale", strPermission))
			{
				return PermissionState.Denied;
			}
			return PermissionState.NotAllowed;
		}
	}

	public static void RequestPermission(string[] permissions, int iRequestCode)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		using (AndroidJavaObject activity = GetActivity())
		{
			if (activity != null)
			{
				activity.Call("requestPermissions", permissions, iRequestCode);
			}
		}
	}

	/// <summary>
	/// Marks the first request for this permission as answered.
	/// </summary>
	public static void ClearFirstTimePermissionState(string strPermission)
	{
		PlayerPrefs.SetInt(k_strAskedKeyPrefix + strPermission, 1);
		PlayerPrefs.Save();
	}

	private static AndroidJavaObject GetActivity()
	{
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}
	}
}
