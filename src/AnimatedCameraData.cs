/*
 * Reads the named clip's length into Duration on Start (otherwise Duration stays 1 second), then
 * disables the attached Camera so it stays off until other code enables it.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AnimatedCameraData : MonoBehaviour {

    public Animation CameraAnim;

    [HideInInspector]
    public float Duration = 1.0f;

    [HideInInspector]
    public Camera CamComponent;

    public bool ReturnToPreviousCam = false;

    public string AnimName = string.Empty;

    private void Start() {
        if (CameraAnim == null) {
            CameraAnim = this.GetComponent<Animation>();
        }

        CamComponent = GetComponent<Camera>();
        if (AnimName != string.Empty) {
            Duration = CameraAnim[AnimName].length;
        }

        CamComponent.enabled = false;
    }
}
