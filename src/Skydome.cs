/*
 * Every LateUpdate, when a camera manager exists, centres the dome on the main camera raised by
 * YShift and applies the XZ and Y scales.
 */
using UnityEngine;

public class Skydome : MonoBehaviour {

	public float YShift; 
	public float XZScale = 1.0f;
	public float YScale = 1.0f;

	void Start () {

	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		if(Game.GetInstance().GetCameraManager())
		{
			Vector3 pos = Game.GetInstance().GetCameraManager().GetMainCamera().transform.position;
			pos.y += YShift;
			transform.position = pos;
			transform.localScale = new Vector3(XZScale, YScale, XZScale);
		}
	}
}
