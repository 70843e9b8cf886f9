/*
 * Level action that changes the active game camera in a single frame. Process picks one of five
 * named cameras from CameraManager by CamType, gives it either Config or one of the three data
 * assets, then asks the manager to switch to that camera over BlendTime; it reports completion on
 * its first call.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_Camera : LevelAction
{
    public enum CameraType
    {
        Default,
        Cinematic,
        FixedPoint,
        Offset,
        Animated
    }


    /// <summary>
    /// Selects the branch in Process, and so which of Config, CamData, CamDataFixed or CamDataAnim
    /// is read.
    /// </summary>
    public CameraType CamType;

    /// <summary>
    /// Read only by the Default and Offset cases, each through an as cast; a Config of the other
    /// subtype reaches SwitchConfig as null.
    /// </summary>
    public CameraDef Config;
    public GameObject TargetObj;
    public CinematicCameraData CamData;
    public FixedPointCameraData CamDataFixed;
    public AnimatedCameraData CamDataAnim;

    /// <summary>
    /// Passed to every camera switch and to the Default, FixedPoint and Offset setup calls.
    /// </summary>
    public float BlendTime = 3.0f;

    #region constructor

    public override string GetEditorName()
    {
        return "Camera";
    }

    protected override bool Process(float fTimeStep)
    {
        CameraManager cameraManager = CameraManager.GetInstance();

        switch (CamType)
        {
            case CameraType.Default:
                CameraDefault pDefCam =
                    cameraManager.FindCamera("DefaultCamera") as CameraDefault;
                pDefCam.SwitchConfig(Config as CameraDefDefault, BlendTime);
                cameraManager.SwitchGameCamera("DefaultCamera", BlendTime);
                break;

            case CameraType.Cinematic:
                CameraCinematic pCineCam =
                    cameraManager.FindCamera("CinematicCamera") as CameraCinematic;
                // Cinematic, FixedPoint and Animated switch only when their data is assigned;
                // otherwise the current camera stays and the action still completes.
                if (CamData)
                {
                    // The current camera's name is read before SwitchGameCamera, so it names the
                    // camera being left.
                    pCineCam.SetData(cameraManager.GetCurrentGameCamera().m_CameraName,
                        CamData);
                    cameraManager.SwitchGameCamera("CinematicCamera", BlendTime);
                }
                break;

            case CameraType.FixedPoint:
                CameraFixedPoint pFixedCam =
                    cameraManager.FindCamera("FixedCamera") as CameraFixedPoint;
                if (CamDataFixed)
                {
                    pFixedCam.SetData(CamDataFixed, BlendTime);
                    cameraManager.SwitchGameCamera("FixedCamera", BlendTime);
                }
                break;

            case CameraType.Offset:
                CameraOffsetFromPlayer pOffsetCam =
                    cameraManager.FindCamera("OffsetCamera") as
                        CameraOffsetFromPlayer;
                pOffsetCam.SwitchConfig(Config as CameraDefOffsetFromPlayer,
                    BlendTime);
                cameraManager.SwitchGameCamera("OffsetCamera", BlendTime);
                break;
            case CameraType.Animated:
                CameraAnimated pAnimCam =
                    cameraManager.FindCamera("AnimatedCamera") as CameraAnimated;
                if (CamDataAnim)
                {
                    pAnimCam.SetData(CamDataAnim,
                        cameraManager.GetCurrentGameCamera().m_CameraName);
                    cameraManager.SwitchGameCamera("AnimatedCamera", BlendTime);
                }
                break;
        }
        return true;
    }

    #endregion
}
