using UnityEngine;

public class PTHockeyAppSetup : MonoBehaviour
{
	private void Awake()
	{
		// Only the iOS reporter component is destroyed, leaving anything else on
		// that object in place.
		HockeyAppIOS hockeyAppIOS = GetComponent<HockeyAppIOS>();

		if (hockeyAppIOS != null)
		{
			Destroy(hockeyAppIOS);
		}

		HockeyAppAndroid hockeyAppAndroid = GetComponent<HockeyAppAndroid>();

		if (hockeyAppAndroid != null)
		{
			PTSettings settings = PTSettings.GetInstance();
			// The app ID comes from PTSettings at runtime, so any inspector value is overwritten.
			hockeyAppAndroid.appID = settings.HockeyAppId;

			hockeyAppAndroid.gameStateHeaderDelegate = Global.hockeyAppGameStateHeaderDelegate;

			if (hockeyAppAndroid.exceptionLogging)
			{
				PTOnScreenExceptions.RegisterAdditionalLogCallback(hockeyAppAndroid.OnHandleLogCallback);
			}

			// Kept across scene loads so crash reporting and the log callback outlive this scene.
			DontDestroyOnLoad(hockeyAppAndroid.gameObject);
		}
	}
}
