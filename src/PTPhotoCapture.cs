/*
 * Renders a one-off photo from the main 3D camera's viewpoint into an offscreen texture, grades it
 * and hands it to the overlay capture component. DoCapture positions this camera and enables it
 * for one frame. OnPostRender disables it, applies a gamma blit and bloom into an output-sized
 * texture, then starts the overlay render. Update polls the overlay component until it returns the
 * finished Texture2D. This component owns that texture and destroys it on the next capture or on
 * Discard. JPG bytes are encoded on demand and cached until the next capture.
 */
using System.IO;
using UnityEngine;

public class PTPhotoCapture : MonoBehaviour
{
    public Material		m_mtlSetAlpha;
    public PTPhotoOverlayCapture m_overlayCapture;
    public KnightPhotoOverlay	m_knightPhotoOverlay;

    public int m_width = 480;
    public int m_height = 540;
    /// <summary>
    /// Camera target, reused across captures until Discard clears it.
    /// </summary>
    RenderTexture m_renderTexture;
    RenderTexture m_bloomRT0;
    RenderTexture m_bloomRT1;
    /// <summary>
    /// Output-sized texture that the gamma, bloom and overlay passes draw into.
    /// </summary>
    RenderTexture m_copyRT;
    Texture2D     m_capturedTexture;
    Camera        m_captureCamera;
    Material      m_finalBlitMtl;
    Material      m_blurMtl;
    Material      m_thresholdMtl;
    Material      m_mtlAdjustGamma;

    /// <summary>
    /// Cached JPG of m_capturedTexture; null means it isn't encoded yet.
    /// </summary>
    byte[]        m_jpgBytes = null;

    public float  m_bloomThreshold = 0.35f;
    public float  m_bloomBlurMultiplier = 1.0f;
    public float  m_bloomDesaturate = 0.5f;
    public Color  m_bloomTint = Color.white;
    public float  m_gammaAdjust = 0.8f;

    Phase      m_phase;
    /// <summary>
    /// Goes to Render3D in DoCapture, RenderOverlay in OnPostRender, and back to Idle once Update
    /// receives the texture.
    /// </summary>
    enum Phase { Idle, Render3D, RenderOverlay, Finalize }

    public Texture2D GetCapturedTexture()
    {
        return m_capturedTexture;
    }

    public void Awake()
    {
        m_captureCamera = GetComponent<Camera>();
        // Disabled so it renders only when DoCapture enables it.
        m_captureCamera.enabled = false;
        m_thresholdMtl    = new Material( Shader.Find( "BravaDex/PostFX/BloomThreshold" ) );
        m_blurMtl         = new Material( Shader.Find( "BravaDex/PostFX/Blur" ) );
        m_finalBlitMtl    = new Material( Shader.Find( "BravaDex/PostFX/FinalPhotoBlit" ) );
        m_mtlAdjustGamma  = new Material( Shader.Find( "BravaDex/PostFX/AdjustGamma" ) );
    }

    public static string ScreenShotName()
    {
        return Application.persistentDataPath + "/PhotoCapture.jpg";
    }

    public void DoCapture()
    {
        Camera cam = FrontEnd.GetInstance().Get3DCamera();
        m_captureCamera.transform.position = cam.transform.position;
        m_captureCamera.transform.rotation = cam.transform.rotation;

        // The size chosen at the first capture after Discard stays for later ones. At High
        // performance the texture is double size (960x1080 with defaults) with no MSAA; otherwise
        // it is output size with 4x MSAA.
        if( m_captureCamera.targetTexture == null )
        {
            if( PerformanceManager.GetPerformanceLevel() >= EPerformanceLevel.High )
            {
                m_renderTexture = new RenderTexture(m_width * 2, m_height * 2, 32, RenderTextureFormat.Default );
                m_renderTexture.antiAliasing = 1;
            }
            else
            {
                m_renderTexture = new RenderTexture(m_width * 1, m_height * 1, 32, RenderTextureFormat.Default );
                m_renderTexture.antiAliasing = 4;
            }
            m_captureCamera.targetTexture = m_renderTexture;
        }

        // Defaults give 480/540, about 0.889, the output aspect rather than the screen's.
        m_captureCamera.aspect = (float)m_width / (float)m_height;
        m_captureCamera.enabled = true;

        m_phase = Phase.Render3D;
    }

    public void OnPreRender()
    {
        // Photo quality stays on only for this camera's render and is switched off again in
        // OnPostRender.
        PerformanceManager.SetQualityForPhotoMode(true);
    }
    public void OnPostRender()
    {
        // Disabling the camera here limits rendering to a single frame per DoCapture.
        m_captureCamera.enabled = false;
        PerformanceManager.SetQualityForPhotoMode(false);

        // Draws a full-screen quad with m_mtlSetAlpha over the rendered image before it is copied.
        GL.PushMatrix();
        GL.LoadOrtho();
        m_mtlSetAlpha.SetPass(0);
        GL.Begin(GL.QUADS);
        GL.Vertex3(0, 0, 0.1f);
        GL.Vertex3(1, 0, 0.1f);
        GL.Vertex3(1, 1, 0.1f);
        GL.Vertex3(0, 1, 0.1f);
        GL.End();
        GL.PopMatrix();

        if( m_copyRT != null )
        {
            m_copyRT.Release();
            Destroy( m_copyRT );
        }
        // A fresh copy texture is made for each capture, after the previous one is released.
        m_copyRT = new RenderTexture(m_width, m_height, 32, RenderTextureFormat.Default );
        RenderTexture copyRT = m_copyRT;
        Graphics.SetRenderTarget(copyRT);
        
        // The default m_gammaAdjust of 0.8 gives _OneOverGamma 1.25.
        m_mtlAdjustGamma.SetFloat( "_OneOverGamma", 1.0f / m_gammaAdjust );
        Graphics.Blit( m_renderTexture, copyRT, m_mtlAdjustGamma );

        RenderBloom( m_renderTexture, copyRT );
        m_overlayCapture.RenderOverlay( copyRT, (float)m_width/(float)m_height);
        m_phase = Phase.RenderOverlay;

        // Drops the JPG cache so the new image is encoded on demand.
        m_jpgBytes = null;
    }

    private void Update()
    {
        if( m_phase == Phase.RenderOverlay )
        {
            // Returns the texture once and returns null until the overlay has rendered.
            Texture2D texture = m_overlayCapture.CheckForOutput();
            if( texture != null )
            {
                // The sharing panel that showed the previous capture has already let it go.
                if( m_capturedTexture != null )
                {
                    Destroy( m_capturedTexture );
                }
                m_capturedTexture = texture;
                m_phase = Phase.Idle;
            }
        }
    }

    void RenderBloom( RenderTexture source, RenderTexture finalDest )
    {
        float blurSize      = 2.5f;
        int   blurIterations = 4;
        
        // Bloom runs at half the output size: 240x270 with the defaults.
        int   texWidth  = m_width/2;
        int   texHeight = m_height/2;
        if( m_bloomRT0 == null )
        {
            m_bloomRT0 = new RenderTexture(texWidth, texHeight, 32, RenderTextureFormat.Default );
        }
        if( m_bloomRT1 == null )
        {
            m_bloomRT1 = new RenderTexture(texWidth, texHeight, 32, RenderTextureFormat.Default );
        }

        // The threshold offset is a quarter texel scaled by the ratio of screen size to bloom
        // size. For a 1080-wide screen: 0.25*(1080/240)*(1/240), about 0.0047.
        float	tw = 0.25f * ((float)Screen.width / (float)texWidth) * (1.0f / (float)texWidth);
        float	th = 0.25f * ((float)Screen.height / (float)texHeight) * (1.0f / (float)texHeight);

        m_thresholdMtl.SetVector("_SampleOfs", new Vector4(tw, th, 0.0f, 0.0f) );
        m_thresholdMtl.SetFloat( "_Threshold", m_bloomThreshold );


        m_bloomRT0.DiscardContents();
        Graphics.Blit( source, m_bloomRT0, m_thresholdMtl );
        
        
        float d = blurSize;

        // Each offset is 2.5 texels on one axis: 2.5/240, about 0.0104, horizontally and 2.5/270,
        // about 0.0093, vertically.
        Vector4 blurSampleOfsA = new Vector4( d * (1.0f/(float)texWidth), 0.0f, 0.0f, 0.0f );
        Vector4 blurSampleOfsB = new Vector4( 0.0f, d * (1.0f/(float)texHeight), 0.0f, 0.0f );

        m_blurMtl.SetFloat("_Multiplier",  m_bloomBlurMultiplier / 6.0f );
        m_blurMtl.SetFloat("_Desaturate",  m_bloomDesaturate );
        m_blurMtl.SetColor("_Tint",        m_bloomTint );

        // Four horizontal-then-vertical pairs ping-pong between the two buffers. The last vertical
        // pass uses shader pass 1 instead of 0 and leaves the result in m_bloomRT0.
        for( int i=0; i<blurIterations; i++ )
        {
			m_bloomRT1.DiscardContents();
            m_blurMtl.SetVector("_SampleOfs", blurSampleOfsA );
            Graphics.Blit( m_bloomRT0, m_bloomRT1, m_blurMtl, 0 );

			m_bloomRT0.DiscardContents();
            m_blurMtl.SetVector("_SampleOfs", blurSampleOfsB );
            Graphics.Blit( m_bloomRT1, m_bloomRT0, m_blurMtl, (i!=(blurIterations-1))?(0):(1) );
        }

        // The final material draws the bloom into finalDest, which already holds the
        // gamma-adjusted image.
        Graphics.Blit( m_bloomRT0, finalDest, m_finalBlitMtl );
    }
    public void Discard()
    {
        m_phase = Phase.Idle;
        // Clearing the target makes the next DoCapture create a new render texture.
        m_captureCamera.targetTexture = null;
        if( m_renderTexture != null )
        {
            m_renderTexture.Release();
            m_renderTexture = null;
        }
        if( m_bloomRT0 )
        {
            m_bloomRT0.Release();
            m_bloomRT0 = null;
        }
        if( m_bloomRT1 )
        {
            m_bloomRT1.Release();
            m_bloomRT1 = null;
        }
        if( m_capturedTexture != null )
        {
            Destroy( m_capturedTexture );
        }
        m_capturedTexture = null;
        m_jpgBytes = null;
    }
    public void SaveImage()
    {
        if( m_jpgBytes == null )
        {
            // Needs a finished capture, since m_capturedTexture is encoded at quality 90. The
            // bytes are shared with GetCaptureAsJPG, and any earlier file is replaced.
            m_jpgBytes = m_capturedTexture.EncodeToJPG(90);
        }
        string fileName = ScreenShotName();
        if( File.Exists(fileName) )
        {
            File.Delete(fileName);
        }
        File.WriteAllBytes( fileName, m_jpgBytes );
    }

    public byte[] GetCaptureAsJPG()
    {
        if( m_jpgBytes == null )
        {
            m_jpgBytes = m_capturedTexture.EncodeToJPG(90);
        }
        return m_jpgBytes;
    }
    public string GetFilename()
    {
        return ScreenShotName();
    }
    public KnightPhotoOverlay GetOverlay()
    {
        return m_knightPhotoOverlay;
    }
}
