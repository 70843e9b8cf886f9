/*
 * Begin quits when expansion storage is unavailable, otherwise marks the data present or shows the
 * loading screen and starts a download after one second. IsDone reports completion, which Update
 * sets after a download attempt once PTSettings has an instance.
 */
using UnityEngine;
using System.Collections;
using Prime31;

public class OBBManager : MonoBehaviour
{
	public GameObject m_LoadingOBBScreen;
	private bool m_hasAttemptedDownload;
	private bool m_hasOBB;

	/// <summary>
	/// On resume, a started download reruns Begin to recheck.
	/// </summary>
	private void OnApplicationPause(bool bPaused)
	{
		if(bPaused == false)
		{
			Prime31.EtceteraAndroid.enableImmersiveMode(true);
			
			if(m_hasAttemptedDownload == true)
			{
				Begin();
			}
		}
	}
	
	void Start()
	{
		Prime31.EtceteraAndroid.enableImmersiveMode(true);
	}
	
	public void Begin()
	{
		if(PTDownloadOBB.ExpansionStorageAvailable() == true)
		{
			if(PTDownloadOBB.ShouldTriggerDownload())
			{
				m_hasAttemptedDownload = true;
				m_LoadingOBBScreen.SetActive(true);
				StartCoroutine("DownloadOBB");
			}
			else
			{
				m_hasOBB = true;
			}
		}
		else
		{
			Application.Quit();
		}
	}
	
	void Update()
	{
		if(m_hasAttemptedDownload == true
		&& PTSettings.GetInstance() != null)
		{
			m_hasOBB = true;
		}
	}
	
	public bool IsDone()
	{
		return m_hasOBB;
	}
		
	private IEnumerator DownloadOBB()
	{
		yield return new WaitForSeconds(1.0f);
		PTDownloadOBB.DownloadOBB();
		yield return null;
	}
}
