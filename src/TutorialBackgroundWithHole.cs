/*
 * Dialog background for tutorials that can blur the scene and cut a hole in a mask. The hole is
 * positioned through the material's "_MaskPos" vector. The constructor records the newest instance
 * in a static field for GetInstance. EnableEffect takes the blur from the main camera's
 * ScreenBlur2 and shows its texture in the background image.
 */
using UnityEngine;

public class TutorialBackgroundWithHole : PTUIDialogBoxBackground
{
	public static TutorialBackgroundWithHole		s_Instance = null;

	private const float								m_BackgroundGiantHoleScale 		= 0.52f;
	private const float								m_BackgroundBigHoleScale		= 0.325f;
	private const float								m_BackgroundSmallHoleScale		= 0.15f;

	public TutorialBackgroundWithHole()
	{
		s_Instance = this;
	}

	public static TutorialBackgroundWithHole	GetInstance()
	{
		return s_Instance;
	}

	override protected void		EnableEffect(bool enable)
	{
		ScreenBlur2				blur					= Game.GetInstance().GetCameraManager().GetMainCamera().GetComponentInChildren< ScreenBlur2 >();
		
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

	public void					SetHolePos( Vector2 normalisedPos, ETutorialBackgroundHoleScale eHoleScale )
	{
		float					holeScale				= 0.0f;
		
		if( eHoleScale == ETutorialBackgroundHoleScale.Small )
			holeScale			= m_BackgroundSmallHoleScale;

		else if( eHoleScale == ETutorialBackgroundHoleScale.Big )
			holeScale			= m_BackgroundBigHoleScale;

		else if( eHoleScale == ETutorialBackgroundHoleScale.Giant )
			holeScale			= m_BackgroundGiantHoleScale;

		float					screenAspectRatio		= (float)Screen.width / (float)Screen.height;
		Vector4					scaleAndOffset			= new Vector4();
		// x and y scale screen coordinates so the hole keeps its shape across aspect ratios. z and
		// w are chosen so that pos.x * x + z and pos.y * y + w both equal 0.5. For example, Big
		// (0.325) on 16:9 gives x ≈ 3.077 and y ≈ 1.731, and a centred pos gives z ≈ -1.038 and w
		// ≈ -0.365.
		scaleAndOffset.x									= 1.0f / holeScale; 
		scaleAndOffset.y									= scaleAndOffset.x / screenAspectRatio; 
		scaleAndOffset.z									= 0.5f - normalisedPos.x * scaleAndOffset.x;
		scaleAndOffset.w									= 0.5f - normalisedPos.y * scaleAndOffset.y;

		m_image.material.SetVector( "_MaskPos", scaleAndOffset );
	}	
}
