/*
 * Base for a shop entry. SetUp fills the title, price, optional discount badge and image from an
 * IAP item and keeps that item for Purchase and GetIAPItem. A purchase goes to the delegate set by
 * SetPurchaseFunction when one exists, and otherwise to the default shop purchase action.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Parent UIClass to UI shop script
/// </summary>
public class UIShopPanel : MonoBehaviour
{
	public delegate void PurchaseFunction( FB_IAPItem item );

	[SerializeField]
	protected PTTextMeshPro	m_nameText;

	[SerializeField]
	protected PTTextMeshPro	m_priceText;

	[SerializeField]
	protected RawImage		m_image;

	[SerializeField]
	protected PTTextMeshPro	m_vipTokens;

	[SerializeField]
	protected GameObject	m_percentagePanel;
	[SerializeField]
	protected PTTextMeshPro	m_percentageText;
	[SerializeField]
	protected string		m_percentageStringID;
	protected FB_IAPItem	m_IAPItem;

	protected PurchaseFunction	m_purchaseFunction;


	//--------------------------------------------------------------------------
	public virtual void	SetUp( FB_IAPItem item )
	{
		m_IAPItem = item;

        m_nameText.text = item.GetProductTitle();
		m_priceText.text = item.GetProductFormattedPrice();

		// The discount badge is handled only when a percentage text is assigned; a Percentage of
		// zero or less hides the panel.
		if ( m_percentageText != null )
		{
			if ( item.Percentage > 0 )
			{
				if ( m_percentagePanel != null )
					m_percentagePanel.SetActive( true );

                m_percentageText.text = string.Format( GameText.Get( m_percentageStringID ), item.Percentage.ToString() );
            }
			else
			{
				if ( m_percentagePanel != null )
					m_percentagePanel.SetActive( false );
			}
		}

		// ImageReferences is used as a Resources path; if no asset is found, the image is left
		// without a texture.
		Texture2D imageTexture = Resources.Load<Texture2D>( item.ImageReferences );
		m_image.texture = imageTexture;
	}


	//--------------------------------------------------------------------------
	public void Purchase()
	{
		if (m_purchaseFunction != null)
		{
			m_purchaseFunction( m_IAPItem );
		}
		else
		{
			UIActions.GetInstance().ShopPurchase( m_IAPItem );
		}
	}


	//--------------------------------------------------------------------------
	public FB_IAPItem	GetIAPItem()
	{
		return m_IAPItem;
	}

	//--------------------------------------------------------------------------
	public void	SetPurchaseFunction( PurchaseFunction purchaseFunction )
	{
		m_purchaseFunction = purchaseFunction;
	}
}
