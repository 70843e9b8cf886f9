/*
 * Swaps an Image's sprite and offsets its anchored position while the pencil is in use. Otherwise
 * it restores the sprite and position recorded by Init. Offsets are always added to that recorded
 * position, so repeated refreshes never accumulate movement.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Image ) )]
public class PTContextImageSwapper : PTContextDependentObject 
{
    public Sprite sprite
    {
        get
        {
            return m_myImage != null ? m_myImage.sprite : null;
        }
    }

    [System.Serializable]
    public class ImageSwapParams
    {
        public Sprite  sprite        = null;
        public Vector2 offset        = Vector2.zero;
    }

    /// <summary>
    /// A null sprite here clears the image's sprite while the pencil is in use.
    /// </summary>
    [SerializeField]
    ImageSwapParams m_iPadProPencilInUse = new ImageSwapParams();

    Image           m_myImage       = null;
    RectTransform   m_myRectT       = null;
    Sprite          m_defaultSprite = null;
    Vector2         m_defaultPosition;
    
    protected override void Init()
    {
        m_myImage = GetComponent<Image>();
        m_myRectT = GetComponent<RectTransform>();

        // Returning early leaves m_initialised false, so the base class retries Init on its next
        // lifecycle callback.
        if( m_myImage == null || m_myRectT == null ) //  Incase somebody duff the prefab
        {
            return;
        }

        m_defaultPosition = m_myRectT.anchoredPosition;
        m_defaultSprite = m_myImage.sprite;
        m_initialised = true;
    }

    protected override void Refresh( ContextFlags contextFlags )
    {
        if( contextFlags.iPadProPencilInUse )
        {
            SwapImage( m_iPadProPencilInUse );
        }
        else
        {
            ResetImage();   
        }
    }

    void SwapImage( ImageSwapParams swapParams )
    {
        if( m_myImage.sprite != swapParams.sprite )
        {
            m_myImage.sprite = swapParams.sprite;
        }

        // The offset is added to the recorded default position rather than the current one, so
        // calling this twice does not move the image twice as far.
        m_myRectT.anchoredPosition = m_defaultPosition + swapParams.offset;
    }

    void ResetImage()
    {
        // A zero offset with the recorded sprite routes the reset through SwapImage, restoring the
        // original state.
        ImageSwapParams iPadResetParams = new ImageSwapParams();
        iPadResetParams.offset = Vector2.zero;
        iPadResetParams.sprite = m_defaultSprite;

        SwapImage( iPadResetParams );
    }

}
