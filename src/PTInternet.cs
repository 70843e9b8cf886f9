/*
 * Keeps a static reachability flag that a self-created component, kept across scene loads,
 * refreshes about once per second; IsConnected creates that component on first use, and
 * IsConnected_ asks Unity directly.
 */
using UnityEngine;

public class PTInternet : MonoBehaviour {

	const float conTestPeriod = 1f;
	private float timer = conTestPeriod;
	private static PTInternet instance = null;
	private static bool isConnected_flag = false;
	
    public static bool IsConnected()
    {
		if (instance == null) {
			GameObject go = new GameObject ("PTInternet");
			instance = go.AddComponent<PTInternet> ();
			// Calling Update by hand fills the flag now instead of on the next frame.
			go.GetComponent<PTInternet> ().Update ();
		}
		return isConnected_flag;
    }

    public static bool IsConnected_()
    {
		return (Application.internetReachability != NetworkReachability.NotReachable);
    }

	public void Start(){
		instance = this;
		DontDestroyOnLoad (gameObject);
	}
	public void Update(){
		timer += Time.deltaTime;
		if (timer > conTestPeriod) {
			timer = 0f;
			isConnected_flag = IsConnected_ ();
		}
	}
}
