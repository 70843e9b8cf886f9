/*
 * Freezes the current view as a blurred image and cross-fades a quad that shows it. Render only
 * does work when Global.IsUnityPro() is true. It re-renders each source camera through BlurCamera
 * into m_CaptureRT, then runs three vertical and horizontal blur pass pairs through m_TempRT.
 * OutputMtl's _MainTex is bound to m_CaptureRT. FadeIn captures the image and ramps m_fFadeAmount
 * up in Update. Once the amount reaches 1 the source cameras are disabled, so the still image
 * stands in for the live scene. FadeOut ramps the amount back down and re-enables the cameras, and
 * Reset restores them at once.
 */
using UnityEngine;

public class ScreenBlur : MonoBehaviour
{
    public Camera[]        SourceCameras;
    public Camera        BlurCamera;
    public Material        BlurMtl;
    public Material        OutputMtl;
    /// <summary>
    /// Width and Height are read only in Awake, so changing them later does not resize the render
    /// textures.
    /// </summary>
    public int            Width = 256;
    public int            Height = 256;

    protected RenderTexture        m_CaptureRT;
    protected RenderTexture        m_TempRT;
    protected Rect                m_CaptureRect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );

    /// <summary>
    /// Here In means the blur becomes visible, with the amount rising toward 1.
    /// </summary>
    protected Direction            m_eFadeDir = Direction.Out;
    protected float                m_fFadeAmount = 0.0f;
    protected float                m_fFadeRate = 0.0f;

    public enum Direction
    {
        In,
        Out,
    };

    public void Awake()
    {
        if( Global.IsUnityPro() )
        {
            m_CaptureRT = new RenderTexture(Width, Height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
            m_TempRT = new RenderTexture(Width, Height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
	
            OutputMtl.SetTexture("_MainTex", m_CaptureRT);
        }

        BlurCamera.enabled = false;
        // Both start hidden; BlurCamera is drawn only through the manual Render call.
        renderer.enabled = false;
    }

    public void Update()
    {
        float fStep = RealTime.deltaTime;

        if( gameObject.activeInHierarchy )
        {
            // Ensure correct aspect ratio
            float fScreenRatio = (float)Screen.width / (float)Screen.height;
            Vector3 vScale = transform.localScale;
            // Keeps the quad matching the screen's aspect ratio. On a 1920x1080 screen with a y
            // scale of 1, the x scale becomes about 1.78.
            vScale.x = vScale.y * fScreenRatio;
            transform.localScale = vScale;
        }

        if( m_fFadeRate > 0.0f )
        {
            if( m_eFadeDir == Direction.In )
            {
                // FadeIn and FadeOut use a rate of 2, so a full fade takes about half a second.
                m_fFadeAmount += fStep*m_fFadeRate;
                if( m_fFadeAmount >= 1.0f )
                {
                    m_fFadeAmount = 1.0f;
                    m_fFadeRate = 0.0f;
                }
            }
            else
            {
                m_fFadeAmount -= fStep*m_fFadeRate;
                if( m_fFadeAmount <= 0.0f )
                {
                    m_fFadeAmount = 0.0f;
                    m_fFadeRate = 0.0f;
                }
            }
            bool drawFade = m_fFadeAmount > 0.0f;
            if(renderer.enabled != drawFade)
            {
                renderer.enabled = drawFade;
            }

            // The cameras switch off only at a full fade of 1; while the blur is partly
            // transparent the live scene still draws behind it.
            bool drawCaptured = m_fFadeAmount < 1.0f;
            {
                for(int i=0; i<SourceCameras.Length; ++i)
                {
                    if( SourceCameras[i] != null )
                    {
                        SourceCameras[i].enabled = drawCaptured;
                    }
                }
            }

            if( drawFade )
            {
                // Only the alpha changes, so the material's tint is kept.
                Color drawColor = renderer.material.color;
                drawColor.a = m_fFadeAmount;
                renderer.material.color = drawColor;
            }
        }
    }

    public void Render()
    {
        if( Global.IsUnityPro() )
        {
            for(int i=0; i<SourceCameras.Length; ++i)
            {
                Camera pSourceCamera = SourceCameras[i];
                if( pSourceCamera != null )
                {
                    BlurCamera.transform.position = pSourceCamera.transform.position;
                    BlurCamera.transform.rotation = pSourceCamera.transform.rotation;
                    BlurCamera.rect = m_CaptureRect;
                    BlurCamera.CopyFrom( pSourceCamera );
                    // The first camera always clears at least depth; later cameras draw over it into
                    // the same capture.
                    if(i==0 && BlurCamera.clearFlags == CameraClearFlags.Nothing)
                    {
                        BlurCamera.clearFlags = CameraClearFlags.Depth; // must clear else you see last frame, sometime
                    }

                    // Next setting recalculates the render & projection matrixes, which CopyFrom() seems not to do
                    // so force this to work around a bug (if the game is paused, and you enter the edit screen, the
                    // crosshair gets rendering into the blur since the camera fov is not copied correctly)
                    float fAspect = BlurCamera.aspect;
                    // The target is set after CopyFrom so the copied camera settings cannot send
                    // output anywhere but m_CaptureRT.
                    BlurCamera.targetTexture = m_CaptureRT;
                    RenderTexture.active = m_CaptureRT;
                    BlurCamera.aspect = fAspect;

                    BlurCamera.Render();
                }
            }

            // Each pass blurs from capture to temp and back, so after the six blits the result
            // sits in m_CaptureRT. DiscardContents marks each destination's old contents as not
            // needed before it is overwritten.
            for (int iPass=0; iPass<3; iPass++)
            {
                m_TempRT.DiscardContents();
                Graphics.Blit(m_CaptureRT, m_TempRT, BlurMtl, 0); // Vertical
                m_CaptureRT.DiscardContents();
                Graphics.Blit(m_TempRT, m_CaptureRT, BlurMtl, 1); // Horizontal
            }
        }
    }

    public void FadeIn()
    {
        // Capturing first means the fade shows the scene as it was at this call.
        Render();

        m_eFadeDir = Direction.In;
        m_fFadeRate = 2.0f;
    }

    public void FadeOut()
    {
        m_eFadeDir = Direction.Out;
        m_fFadeRate = 2.0f;
    }

    public bool IsVisible()
    {
        return m_fFadeAmount > 0.0f; 
    }

    /// <summary>
    /// The cameras are only ever disabled while the amount is above 0, so that check is enough to
    /// know they need re-enabling before the state is zeroed.
    /// </summary>
    public void Reset()
    {
        if(m_fFadeAmount > 0.0f)
        {
            foreach(var v in SourceCameras)
            {
                if( v != null )
                {
                    v.enabled = true;
                }
            }
        }
        m_fFadeRate = 0.0f;
        m_fFadeAmount = 0.0f;
        renderer.enabled = false;
    }
}
