/*
 * Shows the thumbnail of an emblem or pattern texture entry on a button, or a "none" image when no
 * entry is given. m_thumbSource chooses which WargearDatabase loader runs, so one component serves
 * both emblem buttons and pattern buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICustomisationImageButtonThumbnail : MonoBehaviour
{
    public enum ThumbnailSource
    {
        Emblems,
        Patterns
    }

    public RawImage m_thumb;
    public Image m_none;
    public ThumbnailSource m_thumbSource;


    public void Refresh(WargearTextureListEntry tex)
    {
        if (tex == null){
            m_none.gameObject.SetActive(true);
            // Clearing the texture stops a previous thumbnail from staying behind the "none"
            // image.
            m_thumb.texture  = null;
        }else{


            m_none.gameObject.SetActive(false);
            if (m_thumbSource == ThumbnailSource.Emblems)
            {
                m_thumb.texture = WargearDatabase.GetInstance().LoadEmblemThumbnail(tex);
            }
            else
            {
                m_thumb.texture = WargearDatabase.GetInstance().LoadPatternThumbnail(tex);
            }
        }
    }
}
