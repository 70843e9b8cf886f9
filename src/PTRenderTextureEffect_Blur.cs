/*
 * Two-pass blur effect built on m_effectMtl that works only when Global.IsUnityPro() is true.
 * SetUp then creates two RGB565 textures of m_width by m_height (256x128 by default) and
 * deactivates the object; Process blurs into m_outputTexture. Otherwise no textures are made and
 * Process does nothing.
 */
using UnityEngine;

public class PTRenderTextureEffect_Blur : PTRenderTextureEffect {
    protected RenderTexture	m_pass1Texture;
    
    private const int   k_numPasses = 2;

    protected override void SetUp()
	{
        if( Global.IsUnityPro() )
        {
			m_pass1Texture      = new RenderTexture( m_width, m_height, 0, RenderTextureFormat.RGB565, RenderTextureReadWrite.Default );
			m_pass1Texture.filterMode    = FilterMode.Bilinear;
			m_pass1Texture.wrapMode      = TextureWrapMode.Clamp;
			
			m_outputTexture      = new RenderTexture( m_width, m_height, 0, RenderTextureFormat.RGB565, RenderTextureReadWrite.Default );
			m_outputTexture.filterMode   = FilterMode.Bilinear;
			m_outputTexture.wrapMode     = TextureWrapMode.Clamp;
		}
        gameObject.SetActive(false);
	}
    
    public override void Process( RenderTexture src, RenderTexture dest )
    {
        if( Global.IsUnityPro() )
        {
            // Each iteration blurs with shader pass 0 into m_pass1Texture, then with pass 1 back
            // into m_outputTexture. The second iteration starts from the first one's output, so
            // the image is blurred twice.
            for( int i=0; i<k_numPasses; i++ )
            {
                if( i==0 )
                {
                    m_effectMtl.SetTexture(0, src);
                    m_pass1Texture.DiscardContents();
                    Graphics.Blit ( src, m_pass1Texture, m_effectMtl, 0 );
                }
                else
                {
                    m_effectMtl.SetTexture(0, m_outputTexture);
                    m_pass1Texture.DiscardContents();
                    Graphics.Blit ( m_outputTexture, m_pass1Texture, m_effectMtl, 0 );
                }
                m_effectMtl.SetTexture(0, m_pass1Texture);
                m_outputTexture.DiscardContents();
                Graphics.Blit ( m_pass1Texture, m_outputTexture, m_effectMtl, 1 );
            }            
            // dest gets an unchanged copy of src; the blurred image is read through
            // GetOutputTexture.
            Graphics.Blit ( src, dest );            
        }
    }
    
    public void DrawGLQuad( bool flipped )
    {
		// The quad spans -1 to 1 in x and y; flipped swaps the V coordinates, mirroring the
		// texture vertically.
		if( flipped )
		{
			GL.Begin(GL.QUADS);
			GL.TexCoord( new Vector3( 0.0f, 1.0f, 0.0f ) );
			GL.Vertex3( -1.0f, -1.0f, 0.0f );

			GL.TexCoord( new Vector3( 1.0f, 1.0f, 0.0f ) );
			GL.Vertex3( 1.0f, -1.0f, 0.0f );

			GL.TexCoord( new Vector3( 1.0f, 0.0f, 0.0f ) );
			GL.Vertex3( 1.0f, 1.0f, 0.0f );

			GL.TexCoord( new Vector3( 0.0f, 0.0f, 0.0f ) );
			GL.Vertex3( -1.0f, 1.0f, 0.0f );
			GL.End();
		}
		else
		{
			GL.Begin(GL.QUADS);
			GL.TexCoord( new Vector3( 0.0f, 0.0f, 0.0f ) );
			GL.Vertex3( -1.0f, -1.0f, 0.0f );

			GL.TexCoord( new Vector3( 1.0f, 0.0f, 0.0f ) );
			GL.Vertex3( 1.0f, -1.0f, 0.0f );

			GL.TexCoord( new Vector3( 1.0f, 1.0f, 0.0f ) );
			GL.Vertex3( 1.0f, 1.0f, 0.0f );

			GL.TexCoord( new Vector3( 0.0f, 1.0f, 0.0f ) );
			GL.Vertex3( -1.0f, 1.0f, 0.0f );
			GL.End();
		}
    }

    public void Enable( bool active )
    {
        // Toggles the GameObject that SetUp deactivated.
        gameObject.SetActive(active);
    }
}
