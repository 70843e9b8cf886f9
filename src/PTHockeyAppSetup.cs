using UnityEngine;

public class PTHockeyAppSetup : MonoBehaviour
{
	private void Awake()
	{
		// The iOS reporter's whole GameObject is destroyed, which also removes anything else on
		// that object.
		HockeyAppIOS hockeyAppIOS = GetComponent<HockeyAppIOS>();

		if (hockeyAppIOS != null)
		{
			Destroy(hockeyAppIOS.gameObject);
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
