/*
 * Asks native iOS code whether other audio is playing and registers a named object and method for
 * native notifications.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class ExternalAudioHandler {
    
    const string GAME_OBJECT = "[PTMusic]";
    const string METHOD = "ExternalAudioNotification";
    

    /// <summary>
    /// The &amp;&amp; short-circuits, so the native call is never made off iPhone player builds.
    /// </summary>
    public static bool Active { 
        get { 
            return Application.platform == RuntimePlatform.IPhonePlayer && IsExternalAudioPlaying();
        }
    }

    /// <summary>
    /// The constant object and method names are handed to native code, which can target them.
    /// </summary>
    public static void RegisterUnityExternalAudioCallbackListener() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            RegisterUnityExternalAudioCallbackListener(GAME_OBJECT, METHOD);
        }
    }

    [DllImport("__Internal")]
    private static extern bool IsExternalAudioPlaying();

    [DllImport("__Internal")]
    private static extern void RegisterUnityExternalAudioCallbackListener(string gameObject, string method);

}
