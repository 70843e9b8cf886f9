/*
 * Dialog background that, when m_useBlurEffect is set, turns the main camera's ScreenBlur2 on or
 * off and shows its texture; without the flag it does nothing.
 */
using UnityEngine;

public class UIDialogBoxBackground : PTUIDialogBoxBackground
{
	public bool		m_useBlurEffect	= false;

	override protected void		EnableEffect(bool enable)
	{
		if(m_useBlurEffect)
		{
			ScreenBlur2				blur					= PTUIScreenManager.GetMainCamera().GetComponentInChildren< ScreenBlur2 >();
			
			if(enable)
			{
				blur.EnableProcessing(true, true);
				m_image.texture		= blur.GetTexture();
			}
			else
			{
				blur.EnableProcessing(false, false);
			}
		}
	}
}
