/*
 * Forwards image-sharing results, received as method calls on a MonoBehaviour, to static events
 * that any code can subscribe to; the static connection query and send methods do no work here.
 */
using UnityEngine;
using System;

public class PTSocialBinding : MonoBehaviour
{
	public enum PTSocialService
	{
		None,
		Twitter,
		Facebook,
		SinaWeibo,
		TencentWeibo
	}
	
	// sharing
	public static event Action sendImageToSocialSucceededEvent;
	public static event Action<string> sendImageToSocialFailedEvent;
	

	void Awake()
	{
		// Sets a fixed object name, whatever the object was called when created.
		gameObject.name = "PTSocialBinding";
	}
	
	
	#region IPhone Messages
	
	public void sendImageToSocialFailed( string error )
	{
		// Raising is skipped when no listener is subscribed.
		if( sendImageToSocialFailedEvent != null )
			sendImageToSocialFailedEvent( error );
	}
	
	
	/// <summary>
	/// The string argument is ignored; subscribers receive no arguments.
	/// </summary>
	public void sendImageToSocialSucceeded( string empty )
	{
		if( sendImageToSocialSucceededEvent != null )
			sendImageToSocialSucceededEvent();
	}
	
	#endregion
	
	
	// always reports the service as not connected on this platform
	public static bool IsSocialServiceConnected( PTSocialService service )
	{
		return false;
	}


	#region Sharing and Social posting
	
	// does nothing on this platform
	public static void SendImageToSocial( string filePath, string message, PTSocialService service )
	{
	}
	
	#endregion
}
