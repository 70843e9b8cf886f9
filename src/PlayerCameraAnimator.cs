using UnityEngine;

public class PlayerCameraAnimator : MonoBehaviour
{
    public GameObject m_CameraPosObj;
    public Animation m_Animation;
    public float m_FoV = 45.0f;

    /// <summary>
    /// Replaces the Animation component so its clip list starts empty.
    /// </summary>
    public void ResetAnimations()
    {
        // array of animations doesn't seem to serialize
        // so create new array manually
        GameObject go = m_Animation.gameObject;
        DestroyImmediate(m_Animation);
        m_Animation = go.AddComponent<Animation>();
    }

    public void SetFoV(float fov)
    {
        m_FoV = fov;
    }

    /// <summary>
    /// Clears local pose on the camera node's parent; m_CameraPosObj must have a parent.
    /// </summary>
    public void ResetNodeThatShouldntReallyHaveBeenAnimated()
    {
        //Berlin content hack
        m_CameraPosObj.transform.parent.localRotation = Quaternion.identity;
        m_CameraPosObj.transform.parent.localPosition = Vector3.zero;
    }
}
