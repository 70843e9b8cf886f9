/*
 * Drives one main Unity camera from a set of CameraBase cameras. Awake registers the static
 * instance and activates the default game camera. ActivateGunCamera and SwitchGameCamera pick
 * which camera becomes active, and each Process call mixes the state of every weighted camera into
 * the active camera's state. Process then applies zoom, shake and an aspect-corrected field of
 * view. Zoom targets from ZoomInOn and shakes from the CameraShake instance take effect on the
 * next Process call, and FrustumCheck reads planes that only Process builds.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// CONSTANTS
    /// </summary>
    private const float k_fFoVHVBlend = 0.8f; // Blend the FoV between horizontal and vertical 80% of the time

    /// <summary>
    /// Reference aspect (16:9) that CorrectFoV treats the cameras' vertical FoV values as belonging
    /// to.
    /// </summary>
    private const float k_fBaseAspect = 1.7777778f;
    private CameraShake m_CameraShake = new CameraShake();
    public static CameraManager s_Instance;

    public Camera m_MainCamera;
    /// <summary>
    /// FindCamera matches these by m_CameraName, and the first match wins when names repeat.
    /// </summary>
    public CameraBase[] m_Cameras;
    public PTMultiPostFXConfig m_PostFXOverride;
    private CameraBase m_ActiveCamera;

    /// <summary>
    /// OffCenterProjection
    /// </summary>
    private OffCenterProjection m_OffCenterProjection;

    /// <summary>
    /// Current zoom: x and y are the zoom centre as fractions of screen width and height, and z is
    /// the zoom factor, where 1 means no zoom.
    /// </summary>
    private Vector3 m_vOCP = new Vector3(0, 0, 1.0f);
    private Vector3 m_vOCPTarget = new Vector3(0, 0, 1.0f);

    private CameraBase m_GameCamera;
    private CameraBase m_GunCamera;
    /// <summary>
    /// False while the gun camera is on; SwitchGameCamera then only records the camera to return
    /// to.
    /// </summary>
    private bool m_bGameCameraActive;
    private Vector3 m_vLookTowardsPos = Vector3.zero;

    private Plane[] m_FrustumPlanes;

    public static CameraManager GetInstance()
    {
        return s_Instance;
    }

    private void Awake()
    {
        s_Instance = this;

        // Set default cameras
        m_GunCamera = FindCamera("GunCamera");
        // m_Cameras must contain a camera named DefaultCamera, because its name is read a few
        // lines below.
        m_GameCamera = FindCamera("DefaultCamera");

        // Clearing m_ActiveCamera and setting the flag lets SwitchGameCamera pass both of its
        // checks, so the default camera is activated.
        m_ActiveCamera = null;
        m_bGameCameraActive = true;
        SwitchGameCamera(m_GameCamera.m_CameraName, 0.0f);

        // Decouple from weapon node so that it doesn't rotate
        m_MainCamera.transform.parent = null;

        // Aquire the offCenter Projection component
        m_OffCenterProjection = m_MainCamera.GetComponent<OffCenterProjection>();

        // A kinematic sphere collider on the weapon select layer is tagged MainCamera and parented
        // at the camera's origin, so it follows the camera and raycasts against that layer can hit
        // it.
        GameObject goMainCameraCastTarget= new GameObject();
        goMainCameraCastTarget.tag = "MainCamera";
        goMainCameraCastTarget.layer = LayerHelper.GetWeaponSelectLayer();
        if(goMainCameraCastTarget.GetComponent<SphereCollider>() == null)
        {
            goMainCameraCastTarget.gameObject.AddComponent<SphereCollider>();
        }
        if(goMainCameraCastTarget.GetComponent<Rigidbody>() == null)
        {
            Rigidbody rb = goMainCameraCastTarget.gameObject.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.useGravity = false;
        }
        goMainCameraCastTarget.transform.parent = m_MainCamera.transform;
        goMainCameraCastTarget.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// m_PostFXOverride takes precedence over the selected challenge's config; when both are null,
    /// PTMultiPostFX is added but no config is applied. Components already on the camera are reused
    /// rather than added again.
    /// </summary>
    public void InitPostFX()
    {
        PTMultiPostFX mpfx = m_MainCamera.GetComponent<PTMultiPostFX>();
        if (mpfx == null)
        {
            mpfx = m_MainCamera.gameObject.AddComponent<PTMultiPostFX>();
        }

        PostEffectEnabler pee = m_MainCamera.GetComponent<PostEffectEnabler>();
        if (pee == null)
        {
            pee = m_MainCamera.gameObject.AddComponent<PostEffectEnabler>();
        }

        //Sets up the postFX on the camera
        PTMultiPostFXConfig config = null;
        if (m_PostFXOverride != null)
        {
            config = m_PostFXOverride;
        }

        if (config == null)
        {
            config = GameData.GetInstance().GetSelectedChallenge().GetPostFXConfig();
        }

        if (config != null)
        {
            mpfx.ApplyConfig(config);
        }

        if (m_MainCamera.GetComponent<ScreenBlur2>() == null)
        {
            m_MainCamera.gameObject.AddComponent<ScreenBlur2>();
        }

        ScreenBlur2 blur = m_MainCamera.GetComponent<ScreenBlur2>();
        blur.m_layer = ScreenBlur2.EBlurLayer.Game;
    }

    /// <summary>
    /// Turning the gun camera off returns to m_GameCamera, which is whatever SwitchGameCamera last
    /// stored, even if that changed while the gun camera was on.
    /// </summary>
    public void ActivateGunCamera(bool bEnable, float fBlendTime)
    {
        if (bEnable)
        {
            ActivateCamera(m_GunCamera, fBlendTime);
        }
        else
        {
            ActivateCamera(m_GameCamera, fBlendTime);
        }
        // Note the flag is false while the gun camera is on, so SwitchGameCamera then only stores the
        // new camera.
        m_bGameCameraActive = !bEnable;
    }

    /// <summary>
    /// An unknown name is ignored. A found camera is always stored as the game camera, but it is
    /// activated only when it isn't already active and the gun camera is off.
    /// </summary>
    public void SwitchGameCamera(string strCam, float fBlendTime)
    {
        CameraBase cam = FindCamera(strCam);
        if (cam != null)
        {
            if (cam != m_ActiveCamera && m_bGameCameraActive)
            {
                ActivateCamera(cam, fBlendTime);
            }
            m_GameCamera = cam;
        }
    }

    /// <summary>
    /// Every camera gets SetActive with the same blend time, and only cam gets true, so the others
    /// start blending out.
    /// </summary>
    private void ActivateCamera(CameraBase cam, float fBlendTime)
    {
        int iNumCameras = m_Cameras.Length;
        for (int iCam = 0; iCam < iNumCameras; iCam++)
        {
            m_Cameras[iCam].SetActive(m_Cameras[iCam] == cam, fBlendTime);
        }
        m_ActiveCamera = cam;
    }

    public CameraBase FindCamera(string strCam)
    {
        int iNumCam = m_Cameras.Length;
        for (int iCam = 0; iCam < iNumCam; iCam++)
        {
            if (m_Cameras[iCam].m_CameraName == strCam)
            {
                return m_Cameras[iCam];
            }
        }
        return null;
    }

    public void Process(float fTimeStep)
    {
        // Update any stuff we're blending between (shaking, look tracking, etc)
        UpdateCameraFocus(fTimeStep);

        // Each camera updates its state and blend weight before any weight is summed below.
        int iNumCameras = m_Cameras.Length;
        for (int iCam = 0; iCam < iNumCameras; iCam++)
        {
            m_Cameras[iCam].Process(fTimeStep);
            m_Cameras[iCam].UpdateBlendWeight(fTimeStep);
        }

        // perform weighted are of transforms based on blend weights using m_ActiveCamera as a starting basis
        float fSumWeights = 0.0f;
        for (int iCam = 0; iCam < iNumCameras; iCam++)
        {
            fSumWeights += m_Cameras[iCam].GetBlendWeight();
        }

        // Each other camera with a positive weight pulls the result towards its state by the
        // smoothstepped share of the total weight. Example: active weight 1 and one other camera
        // at 0.5 give a share of 0.5 / 1.5 = 0.333, which smoothsteps to 0.259, so the result
        // moves about a quarter of the way to that camera.
        CameraState FinalState = m_ActiveCamera.GetState();
        for (int iCam = 0; iCam < iNumCameras; iCam++)
        {
            float fBlendWeight = m_Cameras[iCam].GetBlendWeight();

            if (fBlendWeight > 0.0f && m_Cameras[iCam] != m_ActiveCamera)
            {
                float fBlend = Mathf.SmoothStep(0.0f, 1.0f, fBlendWeight / fSumWeights);
                CameraState CamState = m_Cameras[iCam].GetState();

                FinalState.vPos = Vector3.Lerp(FinalState.vPos, CamState.vPos, fBlend);
                FinalState.qOrient = Quaternion.Slerp(FinalState.qOrient, CamState.qOrient, fBlend);
                FinalState.fFoV = Mathf.Lerp(FinalState.fFoV, CamState.fFoV, fBlend);
            }
        }

        // Gonna need to construct the m_FrustumPlanes array
        m_MainCamera.ResetProjectionMatrix();

        // The projection matrix is reset just above, so the planes come from the camera's standard
        // perspective projection. Position, rotation and FoV are set further down, so the planes
        // reflect the camera as it was before this call.
        m_FrustumPlanes = GeometryUtility.CalculateFrustumPlanes(m_MainCamera);

        // Zooming before setting camera pos, to preserve shaking
        ProcessZooming(RealTime.deltaTime);

        // Shake runs on unscaled time, so it keeps moving when the game's time scale changes.
        m_CameraShake.Process(Time.unscaledDeltaTime);

        m_MainCamera.transform.position = FinalState.vPos + m_CameraShake.GetPositionOffset();
        m_MainCamera.transform.rotation = FinalState.qOrient;
        m_MainCamera.fieldOfView = CorrectFoV(FinalState.fFoV, k_fBaseAspect, k_fFoVHVBlend);
    }

    /// <summary>
    /// With every inactive camera's weight at zero, the next Process finds no other camera to
    /// blend, so the final state is the active camera's state alone. The active camera's own weight
    /// stays as it is.
    /// </summary>
    public void SkipCameraBlend()
    {
        int iNumCameras = m_Cameras.Length;
        for (int iCam = 0; iCam < iNumCameras; iCam++)
        {
            if (!m_Cameras[iCam].IsActive())
            {
                m_Cameras[iCam].SetBlendWeight(0.0f);
            }

        }
    }

    #region FoV Functions
    /// <summary>
    /// Converts the vertical FoV to horizontal at the reference aspect, then back to vertical at
    /// the screen's aspect, and moves fBlend of the way to that value. Example: 60 degrees at 16:9
    /// is about 91.5 degrees horizontal; on a 4:3 screen that is about 75.2 degrees vertical, and a
    /// blend of 0.8 gives about 72.1. On a 16:9 screen the input comes back unchanged.
    /// </summary>
    private float CorrectFoV(float fVFoV, float fBaseAspect, float fBlend)
    {
        //	Get FoV
        float fAspect = (float)Screen.width / (float)Screen.height;
        float fHFoV = FoV_V2H(fVFoV * Mathf.Deg2Rad, fBaseAspect);
        float TargetVFoV = FoV_H2V(fHFoV, fAspect) * Mathf.Rad2Deg;

        return Mathf.Lerp(fVFoV, TargetVFoV, fBlend);
    }

    public float FoV_H2V(float fHFoV_Radians, float fAspect)
    {
        return 2.0f * Mathf.Atan(Mathf.Tan(fHFoV_Radians * 0.5f) / (fAspect));
    }

    public float FoV_V2H(float fVFoV_Radians, float fAspect)
    {
        return 2.0f * Mathf.Atan((fAspect) * Mathf.Tan(fVFoV_Radians * 0.5f));
    }

    #endregion

    #region OffCenterProjection Functions

    /// <summary>
    /// z eases towards its target with a lerp factor of 1.25 times the step when zooming in and 2.5
    /// times when zooming out. Mathf.Lerp clamps its factor, so a large step reaches the target.
    /// While z is at most 1.01, the centre snaps to its target, so a new zoom starts at its final
    /// centre. Beyond that, the centre moves only while z hasn't passed the target, so it holds
    /// still while zooming out.
    /// </summary>
    private void ProcessZooming(float fTimeStep, bool bInstant = false)
    {
        if (m_vOCP.z <= 1.01f)
        {
            m_vOCP.x = m_vOCPTarget.x;
            m_vOCP.y = m_vOCPTarget.y;
        }
        else
        {
            float speed = fTimeStep * 2.0f;
            if (bInstant)
            {
                speed = 1.0f;
            }
            if (m_vOCP.z <= m_vOCPTarget.z)
            {
                m_vOCP.x = Mathf.Lerp(m_vOCP.x, m_vOCPTarget.x, speed);
                m_vOCP.y = Mathf.Lerp(m_vOCP.y, m_vOCPTarget.y, speed);
            }
        }
        if (bInstant)
        {
            m_vOCP.z = m_vOCPTarget.z;
        }
        else if (m_vOCP.z < m_vOCPTarget.z)
        {
            m_vOCP.z = Mathf.Lerp(m_vOCP.z, m_vOCPTarget.z, fTimeStep * 1.25f);
        }
        else
        {
            m_vOCP.z = Mathf.Lerp(m_vOCP.z, m_vOCPTarget.z, fTimeStep * 2.5f);
        }
        // The offset range grows with zoom: at z 2 the offset is 0.5, so a centre x of 0.5 gives
        // XOfs 0 and x 1 gives 0.5. At z 1 both offsets are 0.
        float fOffset = (m_vOCP.z - 1.0f) * 0.5f;
        m_OffCenterProjection.XOfs = Mathf.Lerp(-fOffset, fOffset, m_vOCP.x);
        m_OffCenterProjection.YOfs = Mathf.Lerp(-fOffset, fOffset, m_vOCP.y);

        m_OffCenterProjection.Zoom = m_vOCP.z;
    }

    /// <summary>
    /// The pixel position becomes a fraction of the screen size, and a zoom below 1 resets the
    /// target to no zoom. Without bInstant, the change is applied over the following Process calls.
    /// </summary>
    public void ZoomInOn(Vector2 vScreenPos, float fZoom, bool bInstant = false)
    {
        if (fZoom >= 1.0f)
        {
            Vector2 vPtAsFraction = new Vector2(vScreenPos.x / (float)Screen.width, vScreenPos.y / (float)Screen.height);
            m_vOCPTarget.x = vPtAsFraction.x;
            m_vOCPTarget.y = vPtAsFraction.y;
            m_vOCPTarget.z = fZoom;
        }
        else
        {
            m_vOCPTarget.x = 0.0f;
            m_vOCPTarget.y = 0.0f;
            m_vOCPTarget.z = 1.0f;
        }

        if (bInstant)
        {
            ProcessZooming(0.0f, true);
        }
    }

    public float GetCurrentZoom()
    {
        return m_OffCenterProjection.Zoom;
    }

    /// <summary>
    /// The Vector3 converts to Vector2 by dropping z, so only the zoom centre fractions are
    /// returned.
    /// </summary>
    public Vector2 GetCurrentZoomPosition()
    {
        return m_vOCP;
    }

    #endregion

    public Vector3 GetLookTowardsPos()
    {
        return m_vLookTowardsPos;
    }

    /// <summary>
    /// In melee the camera looks towards the melee opponent's position; in any other state it looks
    /// at the player's facing target.
    /// </summary>
    public void UpdateCameraFocus(float fTimeStep)
    {
        Player player = Game.GetInstance().GetPlayer();
        if (player.GetState() == Player.EPlayerState.Melee)
        {
            m_vLookTowardsPos = player.GetMeleeOpponent().transform.position;
        }
        else
        {
            m_vLookTowardsPos = player.GetFacingTarget();
        }
    }

    /// <summary>
    /// Casts up to 500 units against the aiming layer mask. With no hit, vWorld is the point 500
    /// units along the ray, and true is returned in both cases.
    /// </summary>
    public bool RaycastAimPos(Vector2 vTouch, out Vector3 vWorld)
    {
        Ray cameraRay = m_MainCamera.ScreenPointToRay(new Vector3(vTouch.x,vTouch.y));
        RaycastHit hit;
        hit= new RaycastHit();

        if(Physics.Raycast(cameraRay, out hit, 500.0f, LayerHelper.AimingLayerMask()) == true)
        {
            vWorld = hit.point;
            return true;
        }
        
        //default to the point infront of the camera
        vWorld = cameraRay.GetPoint(500.0f);
        return true;
    }

    /// <summary>
    /// A sphere counts as outside only when its centre lies more than fRadius behind some plane,
    /// using the planes built in the last Process call.
    /// </summary>
    public bool FrustumCheck(Vector3 vPos, float fRadius)
    {
        int iNumPlanes = m_FrustumPlanes.Length;
        for (int iPlane = 0; iPlane < iNumPlanes; iPlane++)
        {
            if (m_FrustumPlanes[iPlane].GetDistanceToPoint(vPos) < -fRadius)
            {
                return false;
            }
        }
        return true;
    }

    public void TriggerSmallShake()
    {
        m_CameraShake.TriggerSmallShake();
    }

    public void TriggerBigShake()
    {
        m_CameraShake.TriggerBigShake();
    }
   
    public void TriggerCustomShake(float force, float duration)
    {
        m_CameraShake.TriggerCustomShake(force, duration);
    }

    public void TriggerWobble()
    {
        m_CameraShake.TriggerWobble();
    }

    public CameraBase GetCurrentGameCamera()
    {
        return m_GameCamera;
    }

    public Camera GetMainCamera()
    {
        return m_MainCamera;
    }
}
