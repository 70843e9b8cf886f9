/*
 * Asset holding a CameraConfigDefault, which CameraDefault uses as a blend target.
 */
using UnityEngine;

public class CameraDefDefault : CameraDef {
	public CameraConfigDefault Config = new CameraConfigDefault();
}
