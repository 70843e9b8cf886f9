/*
 * Downloads objects from an S3 bucket configured in PTServerSettings and hands each result to a
 * named handler through Unity's SendMessage. Awake copies the bucket, keys, base URL and region
 * into fields that the request coroutines read. S3Request_GET then starts an unsigned coroutine or
 * a Signature Version 2 coroutine for the chosen auth type. Handlers receive an
 * S3ResponseRecievedMessageArgs whose Response is the finished WWW, or null when the device is
 * offline or the server time lookup fails.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Facebook.MiniJSON;
public class PTS3FileRetriever : MonoBehaviour
{
	/// <summary>
	/// None sends a plain GET; SigV2 adds an x-amz-date header and an HMAC-SHA1 Authorization
	/// header.
	/// </summary>
	public enum S3AuthType
	{
		None, SigV2
	}

	private const string AWS4_REQUEST = "aws4_request";
	
	/// <summary>
	/// Gates the Debug.Log calls in the SigV4 coroutine; the first log there runs regardless.
	/// </summary>
	private bool enableDebugOutput = false;
	private String m_awsBucket = string.Empty;
	private string m_accessKeyID = string.Empty;
	private string m_secretAccessKey = String.Empty;
	private string m_s3URLBasePathHosted = String.Empty;
	private string m_s3URL = String.Empty;
	private string m_region = String.Empty;
	private void Awake()
	{
		m_awsBucket = PTServerSettings.AWSBucketName;
		m_accessKeyID = PTServerSettings.AWSAccessKeyID;
		m_secretAccessKey = PTServerSettings.AWSSecretAccessKey;
		// The bucket is appended as a path segment, so an object URL is the base URL, the bucket,
		// a slash and the item name.
		m_s3URLBasePathHosted = PTServerSettings.S3URL + m_awsBucket + "/";
		m_s3URL = m_s3URLBasePathHosted;
		m_region = PTServerSettings.AWSRegion;
	}

	public void S3Request_GET(string itemName, S3AuthType authType, string responseHandlerFunction, GameObject TargetObject = null)
	{
		switch (authType)
		{
			case S3AuthType.None:
				StartCoroutine(S3Request_GET_NoSecurity(itemName, responseHandlerFunction, TargetObject));
				break;

			case S3AuthType.SigV2:
				StartCoroutine(S3Request_GET_SigV2(itemName, responseHandlerFunction, TargetObject, false));
				break;
		}
	}

	/// <summary>
	/// With no TargetObject the message goes to this component's own GameObject; Response may be
	/// null, so handlers have to test it before use.
	/// </summary>
	private void PassResponseToObject(WWW Response, string responseHandlerFunction, GameObject TargetObject = null)
	{
		S3ResponseRecievedMessageArgs responseObject = new S3ResponseRecievedMessageArgs(Response);
		if (TargetObject != null)
		{
			TargetObject.SendMessage(responseHandlerFunction, responseObject);
		}
		else
		{
			SendMessage(responseHandlerFunction, responseObject);
		}
	}

	IEnumerator S3Request_GET_NoSecurity(string itemName, string responseHandlerFunction, GameObject TargetObject = null)
	{
		if (PTInternet.IsConnected_ ()) {

			string url = m_s3URLBasePathHosted + itemName;
			var request = new WWW (url);
			yield return request;
			PassResponseToObject (request, responseHandlerFunction, TargetObject);
		} else {
			PassResponseToObject(null, responseHandlerFunction, TargetObject);
		}
		yield return null;
	}

	IEnumerator S3Request_GET_SigV2(string itemName, string responseHandlerFunction, GameObject TargetObject = null, bool useServerDate = false)
	{
		if (PTInternet.IsConnected_ ()) {
			DateTime dt = DateTime.UtcNow;
			var dateString = dt.ToString ("yyyyMMddTHHmmssZ");
			// On the retry the date comes from the server's time service instead of the device
			// clock, and a failed lookup ends with a null response.
			if (useServerDate) {
				var requestDate = new WWW (PTServerSettings.TimeURL);
				yield return requestDate;
				dateString = GetServerTime (requestDate.text);
				if (!string.IsNullOrEmpty (requestDate.error) || dateString == null) {
					PassResponseToObject (null, responseHandlerFunction, TargetObject);
					yield break;
				}
			}
			Dictionary<string, string> headers = new Dictionary<string, string> ();
			headers.Add ("x-amz-date", dateString);
			
			// The signed text is the verb, three empty lines for Content-MD5, Content-Type and
			// Date, the x-amz-date header, then the resource /bucket/item, using the same
			// dateString that goes into the header.
			string canonicalString = "GET\n\n\n\nx-amz-date:" + dateString + "\n/" + m_awsBucket + "/" + itemName;
			UTF8Encoding encoding = new UTF8Encoding ();
			HMACSHA1 signature = new HMACSHA1 ();
			signature.Key = encoding.GetBytes (m_secretAccessKey);
			byte[] messageBytes = encoding.GetBytes (canonicalString);
			byte[] moreBytes = signature.ComputeHash (messageBytes);
			var encodedCanonical = Convert.ToBase64String (moreBytes);
			headers.Add ("Authorization", "AWS " + m_accessKeyID + ":" + encodedCanonical);
			string url = m_s3URL + itemName;
			// The tick-count query parameter makes each URL distinct so no cached response is
			// reused; it is not part of the signed resource.
			url += "?make_url_unique" + System.DateTime.UtcNow.Ticks.ToString ();
			var request = new WWW (url, null, headers);
			yield return request;
			// A failed first attempt is retried once with the server date, and that retry reports
			// its result whether or not it failed, so at most two signed requests are made.
			if (useServerDate) {
				PassResponseToObject (request, responseHandlerFunction, TargetObject);
			} else if (!string.IsNullOrEmpty (request.error)) {
				StartCoroutine (S3Request_GET_SigV2 (itemName, responseHandlerFunction, TargetObject, true));
			} else {
				PassResponseToObject (request, responseHandlerFunction, TargetObject);
			}
		} else {
			PassResponseToObject(null, responseHandlerFunction, TargetObject);
		}
		yield return null;
	}

	/// <summary>
	/// Signs the GET with Signature Version 4: a canonical request over host, x-amz-content-sha256
	/// and x-amz-date is hashed, wrapped in a string to sign with the day and region scope, and
	/// signed with a key derived from the secret, date, region and service.
	/// </summary>
	IEnumerator S3Request_GET_SigV4(string itemName, string responseHandlerFunction, GameObject TargetObject = null)
	{
		Debug.Log("Trying To Download: " + itemName + " - Using SigV4");
		Dictionary<string, string> headers = new Dictionary<string, string>();
		DateTime dt = DateTime.UtcNow;
		var dateString = dt.ToString("ddd, dd MMM yyyy HH:mm:ss ") + "GMT";
		dt = DateTime.UtcNow;
		var dateCondensedString = dt.ToString("yyyyMMddTHHmmssZ");
		var date = DateTime.UtcNow.ToString("yyyyMMdd");
		headers.Add("Host", m_awsBucket + ".s3.amazonaws.com");
		headers.Add("x-amz-date", dateString);
			if (enableDebugOutput)
				Debug.Log("Date: " + dateString);
			if (enableDebugOutput)
				Debug.Log("DateCondensedString: " + dateCondensedString);
			// HashHex of the empty string stands for the empty body, both in the header and on the
			// last line of the canonical request.
			var emptyPayloadEmptyStringHashHex = HashHex(string.Empty);
		headers.Add("x-amz-content-sha256", emptyPayloadEmptyStringHashHex);
			var canonicalString = "GET\n";
		// Slashes in the item path stay literal because encodeSlash is false.
		canonicalString += UriEncode("/" + itemName,false) + "\n";
		canonicalString += "\n";
		canonicalString += "host:" + m_awsBucket + ".s3.amazonaws.com" + "\n";
		canonicalString += "x-amz-content-sha256:" + "\n";
		canonicalString += "x-amz-date:" + dateCondensedString + "\n";
		canonicalString += "host;x-amz-content-sha256;x-amz-date" + "\n";
		canonicalString += emptyPayloadEmptyStringHashHex;
			var canonicalHashString = HashHex(canonicalString);
			if (enableDebugOutput)
				Debug.Log("canonical string: " + canonicalString);
			if (enableDebugOutput)
				Debug.Log("canonical hash hex string: " + canonicalHashString);
			var StringToSign = "AWS4-HMAC-SHA256" +'\n';
		StringToSign += dateCondensedString +'\n';
		StringToSign += date + "/" + m_region + "/s3/aws4_request" + '\n';
		StringToSign += canonicalHashString;
			if (enableDebugOutput)
				Debug.Log("String To Sign = " + StringToSign);
		UTF8Encoding encoding = new UTF8Encoding();
		HMACSHA256 signature = new HMACSHA256();
		
		// The signing key depends on the day stamp and region, so it changes from day to day and
		// from region to region.
		signature.Key = getSignatureKey(m_secretAccessKey, date, m_region, "s3");
		byte[] messageBytes = encoding.GetBytes(StringToSign);
		byte[] moreBytes = signature.ComputeHash(messageBytes);
		// BitConverter yields dash-separated uppercase pairs; removing the dashes and lowercasing
		// yields plain lowercase hex.
		var signatureHex = System.BitConverter.ToString(moreBytes).Replace("-", string.Empty).ToLower();
			if (enableDebugOutput)
				Debug.Log("SignatureHex = " + signatureHex);
		var credentialStr = "AWS4-HMAC-SHA256 Credential=" + m_accessKeyID + "/" + date + "/" + m_region + "/s3/aws4_request";
		var signedHeadersStr = "SignedHeaders=host;x-amz-content-sha256;x-amz-date";
		var signatureStr = "Signature=" + signatureHex;
		var AuthorizationHeader = string.Empty;
		AuthorizationHeader += credentialStr;
		AuthorizationHeader += ","+signedHeadersStr;
		AuthorizationHeader += ","+signatureStr;
		headers.Add("Authorization", AuthorizationHeader);
			if (enableDebugOutput)
				Debug.Log("AuthorizationHeader = " + AuthorizationHeader);
			string url = m_s3URL + itemName;
		var request = new WWW (url, null, headers);
			if (enableDebugOutput)
				Debug.Log("url = " +url);
			yield return request;
			PassResponseToObject(request, responseHandlerFunction, TargetObject);
		yield return null;
	}
	/// <summary>
	/// Encode a byte array using SHA256.
	/// </summary>
	/// <param name="data"> The byte array to encode.</param>
	/// <param name="key"> A key to a hash algorithm.</param>
	private static byte[] HmacSHA256(string data, byte[] key)
	{
		String algorithm = "HmacSHA256";
		KeyedHashAlgorithm kha = KeyedHashAlgorithm.Create(algorithm);
		kha.Key = key;

		return kha.ComputeHash(Encoding.UTF8.GetBytes(data));
	}

	/// <summary>
	/// Chains four HMAC-SHA256 steps, each output keying the next: "AWS4" plus the secret signs the
	/// date, then the region, then the service, then "aws4_request".
	/// </summary>
	private static byte[] getSignatureKey(string key, string dateStamp, string regionName, string serviceName)
	{
		var kSecret = Encoding.UTF8.GetBytes(("AWS4" + key).ToCharArray());
		var kDate = HmacSHA256(dateStamp, kSecret);
		var kRegion = HmacSHA256(regionName, kDate);
		var kService = HmacSHA256(serviceName, kRegion);
		var kSigning = HmacSHA256(AWS4_REQUEST, kService);

		return kSigning;
	}

	/// <summary>
	/// The returned hash comes from the algorithm created by name near the end, formatted as
	/// lowercase hex with no separators.
	/// </summary>
	string HashHex(string value)
	{
		System.String hashString = string.Empty;
		
		UTF8Encoding encoding = new UTF8Encoding();
		HMACSHA256 signature = new HMACSHA256();
		
		byte[] messageBytes = encoding.GetBytes(value);
		hashString = ByteArrayToString(signature.ComputeHash(messageBytes));
		hashString.ToLower();
		String algorithm = "HmacSHA256";
		HashAlgorithm ha = HashAlgorithm.Create(algorithm);
		
		byte[] valueBytes = encoding.GetBytes(value);
		hashString = System.BitConverter.ToString(ha.ComputeHash(valueBytes)).Replace("-", string.Empty).ToLower();
		
		return hashString;
	}
	
	/// <summary>
	/// Turns bytes into uppercase hex with no separators, e.g. {0x0A, 0xFF} gives 0AFF.
	/// </summary>
	public static string ByteArrayToString(byte[] ba)
	{
		string hex = System.BitConverter.ToString(ba);
		return hex.Replace("-", "");
	}
	
	/// <summary>
	/// Letters, digits and _ - ~ . pass through, a slash is kept or written as %2F depending on
	/// encodeSlash, and any other character is replaced by ConvertStringToHex of its UTF-8 bytes.
	/// </summary>
	public static String UriEncode(String input, bool encodeSlash)
	{
		StringBuilder result = new StringBuilder();
		for (int i = 0; i < input.Length; i++)
		{
			char ch = input[i];
			
			if ((ch >= 'A' && ch <= 'Z') ||
			    (ch >= 'a' && ch <= 'z') ||
			    (ch >= '0' && ch <= '9') ||
			    ch == '_' || ch == '-' || ch == '~' || ch == '.')
			{
				
				result.Append(ch);
			}
			else if (ch == '/')
			{
				result.Append(encodeSlash ? "%2F" : ch.ToString());
			}
			else
			{
				result.Append(ConvertStringToHex(ch.ToString(), Encoding.UTF8));
			}
		}
		return result.ToString();
	}
	/// <summary>
	/// Writes two uppercase hex digits per encoded byte, e.g. "é" in UTF-8 gives C3A9.
	/// </summary>
	public static string ConvertStringToHex(String input, Encoding encoding)
	{
		Byte[] stringBytes = encoding.GetBytes(input);
		StringBuilder sbBytes = new StringBuilder(stringBytes.Length * 2);
		foreach (byte b in stringBytes)
		{
			sbBytes.AppendFormat("{0:X2}", b);
		}
		return sbBytes.ToString();
	}
	/// <summary>
	/// Builds a DateTime from the JSON fields year through second, each 0 when missing, and formats
	/// it like the device-clock date. An empty response returns an empty string, and a body that
	/// parses to null returns null. A missing year, month or day gives 0, which the DateTime
	/// constructor rejects by throwing.
	/// </summary>
	private String GetServerTime(String wwwResponse){
		String strResult = string.Empty;
		if (!string.IsNullOrEmpty (wwwResponse)) {
			
			Dictionary<string,object> dict = Parse(wwwResponse);
			if( dict == null )
				return null;

			int year = PTJSONUtil.GetInt(dict, "year", 0);
			int month = PTJSONUtil.GetInt(dict, "month", 0);
			int day = PTJSONUtil.GetInt(dict, "day", 0);
			int hour = PTJSONUtil.GetInt(dict, "hour", 0);
			int minute = PTJSONUtil.GetInt(dict, "minute", 0);
			int second = PTJSONUtil.GetInt(dict, "second", 0);
			
			DateTime dt = new DateTime (year, month, day, hour, minute, second);
			strResult =dt.ToString("yyyyMMddTHHmmssZ");

		}
		return strResult;
	}

	/// <summary>
	/// The cast throws InvalidCastException when the top-level JSON value is not an object, while a
	/// null from the deserializer passes through as null.
	/// </summary>
	public static Dictionary<string,object> Parse(string json){
		object dict = global::Facebook.MiniJSON.Json.Deserialize( json );

		Dictionary<string,object> objDict = (Dictionary<string,object>)dict;

		return ( objDict );
	}
}
/// <summary>
/// Wraps the WWW so that SendMessage can pass it as a single argument; a null Response means no
/// download result was obtained.
/// </summary>
public class S3ResponseRecievedMessageArgs
{
	public WWW Response;

	public S3ResponseRecievedMessageArgs()
	{
		
	}

	public S3ResponseRecievedMessageArgs(WWW _Response)
	{
		Response = _Response;
	}
}
