/*
 * Renders the overlay UI into the photo's texture and reads the result back into a CPU texture.
 * RenderOverlay points this camera at the given texture and activates it along with the overlay
 * root. OnPostRender reads the pixels into a new RGB24 texture and deactivates both again.
 * CheckForOutput then hands that texture over exactly once.
 */
using UnityEngine;

public class PTPhotoOverlayCapture : MonoBehaviour {
    public GameObject   m_overlayRoot;

    Camera              m_camera;
    bool                m_isDone = false;
    Texture2D           m_capturedTexture;
    int                 m_width, m_height;

    private void Awake()
    {
        m_camera = GetComponent<Camera>();
        gameObject.SetActive(false);
        m_overlayRoot.SetActive(false);
    }
    
    public void RenderOverlay( RenderTexture rt, float aspect )
    {
        m_width     = rt.width;
        m_height    = rt.height;
        m_camera.targetTexture = rt;
        m_camera.aspect = aspect;
        gameObject.SetActive(true);
        m_overlayRoot.SetActive(true);
        SceneUtil.ForciblyRefreshTextMeshProRecursive(m_overlayRoot.transform);
    }
    public void OnPostRender()
    {
        // A new texture is made for each render, and ownership passes to whoever receives it from
        // CheckForOutput.
        m_capturedTexture = new Texture2D(m_width,m_height, TextureFormat.RGB24, false);
        m_capturedTexture.ReadPixels( new Rect(0.0f,0.0f,(float)m_width,(float)m_height), 0, 0, false);
        m_capturedTexture.Apply();

        m_isDone = true;
        gameObject.SetActive(false);
        m_overlayRoot.SetActive(false);
        m_camera.targetTexture = null;
    }
    
    public Texture2D CheckForOutput()
    {
        if( m_isDone )
        {
            Texture2D captured = m_capturedTexture;
            m_capturedTexture.wrapMode = TextureWrapMode.Clamp;
            m_capturedTexture = null;
            // Reset so later polls return null until the next overlay render.
            m_isDone = false;
            return captured;
        }
        return null;
    }
}
