/*
 * Each frame, passes the tracked object's horizontal screen position to the post effect's blur
 * mask, keeping the mask centred when the object is behind the camera.
 */
using UnityEngine;

public class FEMaskedBlurTrackKnight : MonoBehaviour
{
	public GameObject posToTrack;
	public PTMultiPostFX postFX;
	public Camera mainCam;
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 tempPos = mainCam.WorldToScreenPoint(posToTrack.transform.position);
		Vector2 screenPos = new Vector2();
		screenPos.y = 0.5f;
		
		if (tempPos.z < 0)
		{
			screenPos.x = 0.5f;
		}
		else
		{
			screenPos.x = tempPos.x / (float)Screen.width;
		}
		
		postFX.SetMaskPosition(screenPos, 1.25f, !posToTrack.activeInHierarchy ? 0.0f : 1.0f);
	}
}
