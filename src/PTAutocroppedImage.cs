/*
 * Fits a texture into a RawImage's rect without stretching it, by cropping through the RawImage's
 * uvRect instead of resizing anything. It can also use only the top or bottom half of the texture
 * as an atlas. A texture arrives in one of three ways: loaded from Resources by
 * LoadAndAssignResource, passed to AssignTexture, or already set on the RawImage when Awake runs.
 * In each case it is stored as the source and ApplyTexture runs. ApplyTexture compares the
 * texture's aspect ratio with the rect's and trims the longer axis, keeping the part chosen by the
 * alignment fields. The crop is computed only when a texture is assigned, so resizing the rect
 * later keeps the old uvRect.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( RawImage ) )]
public class PTAutocroppedImage : MonoBehaviour
{
    public enum VerticalAlign
    {
        Center,
        Top,
        Bottom,
    }

    public enum HorizontalAlign
    {
        Center,
    }

    public enum AtlasModes
    {
        Full,
        TopHalf,
        BottomHalf,
    }

    [SerializeField]
    VerticalAlign m_verticalAlign;

    [SerializeField]
    HorizontalAlign m_horizontalAlign;

    RawImage m_rawImage;
    Texture2D m_sourceTexture;

    public Material material
    {
        get
        {
            return m_rawImage != null ? m_rawImage.material : null;
        }
        set
        {
            if( m_rawImage != null )
            {
                m_rawImage.material = value;
            }
        }
    }

    public Texture2D texture
    {
        get
        {
            return m_rawImage != null ? m_rawImage.texture as Texture2D : null;
        }
    }

    /// <summary>
    /// Only stores the alignment; it takes effect the next time a texture is assigned.
    /// </summary>
    public void SetAlignment( VerticalAlign vertical )
    {
        m_verticalAlign = vertical;
    }

    /// <summary>
    /// The alignment is set before loading so the crop computed during assignment already uses it.
    /// </summary>
    public void LoadAndAssignResource( string textureResourcePath, AtlasModes atlasMode, VerticalAlign verticalAlign )
    {
        SetAlignment( verticalAlign );
        LoadAndAssignResource( textureResourcePath, atlasMode );
    }

    public void LoadAndAssignResource( string textureResourcePath, AtlasModes atlasMode )
    {
        if( m_rawImage == null )
        {
            GrabRawImageComponent();
        }

        // Resources.Load yields null for a missing path, and the cast yields null for a
        // non-Texture2D asset; either way the current image is left unchanged.
        Texture2D tex = Resources.Load( textureResourcePath ) as Texture2D;
        if( tex != null )
        {
            AssignTexture( tex, atlasMode );
        }
    }

    public void AssignTexture( Texture2D texture, AtlasModes atlasMode = AtlasModes.Full )
    {
        if( m_rawImage == null ) 
        {
            GrabRawImageComponent();
        }

        if( texture != null )
        {
            m_sourceTexture = texture;
            ApplyTexture( atlasMode );
        }
    }

    /// <summary>
    /// Clears the displayed texture and forgets the source; by default it also passes the source to
    /// Resources.UnloadAsset.
    /// </summary>
    public void RemoveTexture( bool unloadResource = true )
    {
        if( m_rawImage == null ) 
        {
            GrabRawImageComponent();
        }

        m_rawImage.texture = null;
        if( unloadResource )
        {
            Resources.UnloadAsset( m_sourceTexture );
        }

        m_sourceTexture = null;
    }

    void Awake()
    {
        if( m_rawImage == null )
        {
            GrabRawImageComponent();
        }

        // Adopts a texture set on the RawImage in the editor and crops it in Full mode, but only
        // if no source was assigned before Awake.
        if( m_rawImage.texture != null && m_sourceTexture == null )
        {
            AssignTexture( m_rawImage.texture as Texture2D );
        }
    }

    void GrabRawImageComponent()
    {
        m_rawImage    = GetComponent<RawImage>();
    }

    void ApplyTexture( AtlasModes atlasMode = AtlasModes.Full )
    {
        if( m_sourceTexture != null )
        {
            // Half modes sample half the texture height; UV y runs upward from the bottom, so
            // TopHalf starts at 0.5 and BottomHalf at 0.
            float atlasScale = atlasMode == AtlasModes.Full ? 1.0f : 0.5f;
            float atlasOffset = atlasMode == AtlasModes.BottomHalf ? 0.0f : atlasMode == AtlasModes.TopHalf ? 0.5f : 0.0f;

            // The aspect ratio uses only the sampled height, e.g. a 512x512 texture in TopHalf
            // gives 512 / (512 * 0.5) = 2.
            float textureAspect = m_sourceTexture.width / ( m_sourceTexture.height * atlasScale );
            float frameAspect;

            frameAspect = m_rawImage.rectTransform.rect.width / m_rawImage.rectTransform.rect.height;

            if( textureAspect == frameAspect )
            {
                m_rawImage.uvRect = new Rect( 0.0f, atlasOffset, 1.0f, atlasScale );
            }
            else
            {
                if( textureAspect > frameAspect )
                {
                    // Crop on width
                    float cropAmount    = ( textureAspect - frameAspect ) / textureAspect;
                    // cropAmount is the fraction of width discarded, e.g. texture aspect 2 in a
                    // square frame gives (2 - 1) / 2 = 0.5, so Center yields x 0.25, width 0.5,
                    // keeping the middle half.
                    switch( m_horizontalAlign )
                    {
                        default:
                        case PTAutocroppedImage.HorizontalAlign.Center:
                        {
                            m_rawImage.uvRect = new Rect( cropAmount / 2.0f, atlasOffset, 1.0f - cropAmount, atlasScale );
                        }
                        break;
                    }

                }
                else
                {
                    // Crop on height
                    float cropAmount = 1.0f - ( textureAspect / frameAspect );

                   
                    // Here cropAmount is the fraction of height discarded, e.g. texture aspect 0.5
                    // in a square frame gives 0.5; Bottom starts at the atlas offset, Top shifts
                    // up by the whole crop and Center by half, each scaled into the atlas region.
                    float heightOffset = 0.0f;
                    switch( m_verticalAlign )
                    {
                        case PTAutocroppedImage.VerticalAlign.Bottom:
                        {
                            heightOffset = ( atlasOffset ) + ( atlasScale * 0.0f ); 
                        }
                        break;

                        case PTAutocroppedImage.VerticalAlign.Top:
                        {
                            heightOffset = ( atlasOffset ) + ( atlasScale * cropAmount );
                        }
                        break;

                        default:
                        case PTAutocroppedImage.VerticalAlign.Center:
                        {
                            heightOffset = ( atlasOffset ) + ( atlasScale * ( cropAmount / 2.0f ) );                           
                        }
                        break;
                    }

                    // The visible height is the atlas height minus the crop, e.g. Full and Center
                    // with a crop of 0.5 gives y 0.25 and height 0.5.
                    m_rawImage.uvRect = new Rect( 0.0f, heightOffset, 1.0f, atlasScale * ( 1.0f - cropAmount ) );
                }
            }

            // The texture is set only after uvRect, so it never shows with an outdated crop.
            m_rawImage.texture = m_sourceTexture;
        }
    }
}
