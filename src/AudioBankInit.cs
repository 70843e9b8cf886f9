/*
 * Loads audio banks at startup from a sibling AudioBankSetup.
 */
using UnityEngine;

public class AudioBankInit : MonoBehaviour {

    private AudioBankSetup abs;

	// Use this for initialization
	void Awake ()
    {
        abs = GetComponent<AudioBankSetup>();

        // Objects without that component are skipped silently.
        if (abs != null)
        {
            abs.Initialize();
        }
	}
}
