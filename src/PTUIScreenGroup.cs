/*
 * Sits at the root of an additively loaded UI scene and announces itself to PTUIScreenManager on
 * Awake. The manager then registers this group's screens and either adopts its PTUICommon or
 * points this canvas at the shared one through FixCanvasCameras. The group also converts screen
 * pixels into canvas coordinates centred on the canvas, using the CanvasScaler's reference
 * resolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUIScreenGroup : MonoBehaviour
{
	/// <summary>
	/// These usage bits are combined with OR and matched with AND by the manager.
	/// </summary>
	public const int Usage_FrontEnd		= 1 << 0;
	public const int Usage_Game			= 1 << 1;
	public const int Usage_Prologue		= 1 << 2;

	public PTUICommon			UICommon;
	public Canvas				UICanvas;
	public string				ThisScene;
	public string				ParentScene;

	private CanvasScaler			m_CanvasScaler;
	private float 					m_invReferenceAspect = 1.0f;

	//==================================================================================================
	void Awake()
	{
		// Registration runs before m_CanvasScaler is assigned, so the manager gets the group while
		// that field is still unset.
		PTUIScreenManager.OnScreenGroupLoaded(this);

		this.enabled = false; // no need for update so disable it
		m_CanvasScaler = GetComponent<CanvasScaler>();
		// This is height over width, for example 1080 / 1920 = 0.5625. It needs a CanvasScaler on
		// the same object.
		m_invReferenceAspect = m_CanvasScaler.referenceResolution.y / m_CanvasScaler.referenceResolution.x;
	}
	
	//==================================================================================================
	public string GetSceneName()
	{
		return ThisScene;
	}

	//==================================================================================================
	public void FixCanvasCameras(PTUICommon globalCommon)
	{
		if (UICanvas != null)
		{
			Camera fixCamera = null;
			// The canvas camera is matched against this group's own cameras and swapped for the
			// shared one in the same role. If none match, the canvas gets no camera.
			if (UICanvas.worldCamera == UICommon.m_UIBackgroundCamera)
			{
				fixCamera = globalCommon.m_UIBackgroundCamera;
			}
			if (UICanvas.worldCamera == UICommon.m_UIMainCamera)
			{
				fixCamera = globalCommon.m_UIMainCamera;
			}
			if (UICanvas.worldCamera == UICommon.m_UIDialogCamera)
			{
				fixCamera = globalCommon.m_UIDialogCamera;
			}
			
			// Apply to common
			UICanvas.worldCamera = fixCamera;
			// From here on UICommon refers to the shared object, not this scene's copy.
			UICommon = globalCommon;
		}
	}

	//==================================================================================================
	public Vector2 ScreenCoordsToCanvasCoords(Vector2 vScreenPos)
	{
		// The position is first normalised to 0–1. For example, on a 1920×1080 screen the point
		// (960, 540) becomes (0.5, 0.5).
		float invScreenHeight = 1.0f / Screen.height;
		Vector2 vResult = new Vector2(vScreenPos.x / Screen.width, vScreenPos.y*invScreenHeight);

		// Convert from ratio to virtual coords
		float virtualHeight = m_CanvasScaler.referenceResolution.y;
		float aspect = Screen.width*invScreenHeight;
		// With a reference height of 1080 and an aspect of 1.778, the virtual width is 1920, so
		// (0.5, 0.5) becomes (960, 540).
		float virtualWidth = virtualHeight*aspect;
		vResult.x *= virtualWidth;
		vResult.y *= virtualHeight;

		// May need to move position if canvas isn't wide enough
		vResult.x -= m_CanvasScaler.referenceResolution.x*aspect*m_invReferenceAspect*0.5f;
		vResult.y -= m_CanvasScaler.referenceResolution.y*0.5f;
		return vResult;
	}
}
