/*
 * Empty ScriptableObject base for camera definition assets that carry a Config.
 */
using UnityEngine;

public class CameraDef : ScriptableObject {
	
	
	
}
