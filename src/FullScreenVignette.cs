/*
 * Dialog background that shows the main camera's blurred image with a movable hole. Enabling the
 * effect starts the camera's blur and feeds its texture to the image, and SetHolePos writes a
 * scale-and-offset vector to the material's _MaskPos.
 */
using UnityEngine;

public class FullScreenVignette : PTUIDialogBoxBackground
{
    public static FullScreenVignette s_Instance;
    public FullScreenVignette()
    {
        s_Instance = this;
    }

    public static FullScreenVignette GetInstance()
    {
        return s_Instance;
    }

    const float m_HoleScale = 0.65f;
    protected override void EnableEffect(bool enable)
    {
        ScreenBlur2 blur = Game.GetInstance().GetCameraManager().GetMainCamera().GetComponentInChildren<ScreenBlur2>();

        if (enable)
        {
            blur.EnableProcessing(true, true);
            m_image.texture = blur.GetTexture();
        }
        else
        {
            blur.EnableProcessing(false, false);
        }
    }

    public void SetHolePos(Vector2 normalisedPos)
    {
        float size = m_HoleScale;
        // At 16:9, the scale is 1/0.65 = 1.538 across and 0.865 down, and a centred position (0.5,
        // 0.5) gives offsets -0.269 and 0.067.
        float aspect = (float)Screen.width/(float)Screen.height;
        Vector4 pos = new Vector4();
        pos.x = 1.0f / size;
        pos.y = pos.x / aspect;
        pos.z = 0.5f - normalisedPos.x * pos.x;
        pos.w = 0.5f - normalisedPos.y * pos.y;
        m_image.material.SetVector("_MaskPos", pos);
    }


}
