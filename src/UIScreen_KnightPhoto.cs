/*
 * Drives a photo mode for the knight model. Sliders, two-finger pinch and turn gestures, and a pan
 * widget feed smoothed zoom, roll and pan values into the front end's photo camera every frame,
 * while the pose buttons cycle the knight through six stances. TakePhoto starts a capture and a
 * white flash that fades over half a second. When the flash reaches zero and the captured texture
 * exists, the sharing panel replaces the framing controls and game time is paused. From the
 * sharing panel the image can be posted through the Facebook API, handed to a native share intent,
 * or saved to the gallery; the last two wait in coroutines until the saved file exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class UIScreen_KnightPhoto : UIFrontEndScreen
{
	/// <summary>
	/// Seconds the please-wait state stays up before Update returns to the normal sharing buttons.
	/// It is counted with RealTime.deltaTime while the sharing panel, which sets Time.timeScale to
	/// zero, is open.
	/// </summary>
	private const float k_postingFailedTimeout = 15.0f;

	public Material					m_photoFlash;
	public GameObject				m_photoFlashObject;
	/// <summary>
	/// Shown while framing a shot. ShowSharingPanel always sets each of these to the opposite of
	/// the sharing roots.
	/// </summary>
	public GameObject[]				m_takePhotoRoots;
	public GameObject[]				m_sharingPanelRoots;
	public RawImage					m_captureDisplay;
	public Slider					m_zoomSlider;
	public Slider					m_rollSlider;
	public KnightPhotoCameraPanWidget	m_cameraPanWidget;
	public PTTextMeshPro			m_poseLabel;
	public GameObject				m_sharingPanelNormal;
	public GameObject				m_sharingPanelPleaseWait;
	public PTUIDialogDefinition		m_saveSuccessDialog;
	public PTUIDialogDefinition		m_postToFBConfirmDialog;
	public PTUIDialogDefinition		m_postToFBSuccessDialog;
	public PTUIDialogDefinition		m_postFailDialog;
	public PTUIDialogDefinition		m_networkErrorDialog;
	public PTUIDialogDefinition		m_postToSocialSuccessDialog;

	/// <summary>
	/// Flash alpha, falling from 1 to 0. While it is positive a capture is in progress, and
	/// TakePhoto ignores presses.
	/// </summary>
	private float					m_flash;
	/// <summary>
	/// Smoothed toward the slider values in Update. A roll of 0.5 means level.
	/// </summary>
	private float					m_zoomValue;
	private float					m_rollValue;
	private PTPhotoCapture			m_capture;

	/// <summary>
	/// Static so that the static gallery callbacks can tell whether the sharing panel is still
	/// showing.
	/// </summary>
	private static bool					s_sharingPanelActive;
	/// <summary>
	/// Set in Enter and cleared in Exit. The static result callbacks reach the live screen through
	/// it, and those that check it do nothing once the screen has left.
	/// </summary>
	private static UIScreen_KnightPhoto	s_instance;

	/// <summary>
	/// Positive only while the please-wait state is armed; zero means no timeout is pending.
	/// </summary>
	private float					m_postingFailedTimeoutTimer;
	private int						m_currentPose;
	/// <summary>
	/// Smoothed pan widget value, before it is scaled by zoom.
	/// </summary>
	private Vector2					m_pan = Vector2.zero;
	/// <summary>
	/// Pan multipliers at zoom 0 and zoom 1. UpdateCameraPanValue interpolates between them.
	/// </summary>
	private float					k_cameraPanAmountFar = 5.0f;
	private float					k_cameraPanAmountNear = 10.0f;

	/// <summary>
	/// Count of stances that IncPose and DecPose wrap around, so valid indices are 0 to 5.
	/// </summary>
	private static int				k_numPoses = 6;

	/// <summary>
	/// Bundles the file and service into one value, because StartCoroutine with a method name
	/// passes a single argument.
	/// </summary>
	private struct SocialObject
	{
		public string filename;
		public PTSocialBinding.PTSocialService serviceType;
	}

	public UIScreen_KnightPhoto() {}

	/// <summary>
	/// Resets the view to level roll and a quarter zoom, then pushes these to the camera at once
	/// rather than waiting for Update.
	/// </summary>
	public override void Enter()
	{
		s_instance = this;

		m_rollValue = 0.5f;
		m_zoomValue = 0.25f;
		m_pan = Vector2.zero;

		FrontEnd.GetInstance().EnablePhotoModeCamera(true, "FEScreen_KnightPhoto_Zoomed", "FEScreen_KnightPhoto_ZoomedPivot");
		// A zero time step leaves the freshly zeroed m_pan unchanged, so the initial pan is zero.
		Vector2 pan = UpdateCameraPanValue(0.0f);
		// Roll is remapped from 0..1 to -1..1 around the centre. A slider value of 0.75 gives
		// (0.75 - 0.5) * 2 = 0.5.
		FrontEnd.GetInstance().SetPhotoModeCameraParams(m_zoomValue, (m_rollValue - 0.5f) * 2.0f, pan);
		FrontEnd.GetInstance().SetupKnight(FEKnightLocation.OtherKnightProfile, null, true);

		// The capture object is fetched once and kept across visits.
		if (m_capture == null)
		{
			m_capture = FrontEnd.GetInstance().GetPhotoCapture();
		}

		// Starts on the framing controls, which also sets Time.timeScale back to 1.
		ShowSharingPanel(false, null);
		m_photoFlash.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

		// The sliders start at the same values, so the smoothing in Update begins with no gap.
		m_rollSlider.value = m_rollValue;
		m_zoomSlider.value = m_zoomValue;

		base.Enter();

		m_currentPose = 0;
		SetPose(m_currentPose, false);
	}

	/// <summary>
	/// Moves m_pan toward the widget value by a fraction of 4 × timeStep per call, then scales it
	/// by 5 at zoom 0 up to 10 at zoom 1. At 60 fps the fraction is about 0.067, and at zoom 0.25
	/// the scale is 6.25.
	/// </summary>
	public Vector2 UpdateCameraPanValue(float timeStep)
	{
		Vector2 target = m_cameraPanWidget.GetValue();
		m_pan = Vector2.Lerp(m_pan, target, timeStep * 4.0f);
		return m_pan * Mathf.Lerp(k_cameraPanAmountFar, k_cameraPanAmountNear, m_zoomValue);
	}

	private void Update()
	{
		// Each frame closes a fraction 8 × deltaTime of the gap to the slider, about 13% at 60
		// fps. Mathf.Lerp clamps that fraction to 1 on long frames. While the sharing panel has
		// time paused, deltaTime is zero and the camera holds still.
		m_zoomValue = Mathf.Lerp(m_zoomValue, m_zoomSlider.value, 8.0f * Time.deltaTime);
		m_rollValue = Mathf.Lerp(m_rollValue, m_rollSlider.value, 8.0f * Time.deltaTime);

		Vector2 pan = UpdateCameraPanValue(Time.deltaTime);
		FrontEnd.GetInstance().SetPhotoModeCameraParams(m_zoomValue, (m_rollValue - 0.5f) * 2.0f, pan);

		// Snap the roll back to level when released close to the centre
		if (!Input.GetMouseButton(0))
		{
			// A release anywhere strictly between 0.45 and 0.55 snaps back to 0.5.
			float snapRange = 0.05f;
			if (Mathf.Abs(m_rollSlider.value - 0.5f) < snapRange)
			{
				m_rollSlider.value = 0.5f;
			}
		}

		// The flash fades at 2 units per second, so a full flash lasts half a second.
		if (m_flash > 0.0f)
		{
			m_flash -= 2.0f * Time.deltaTime;
			if (m_flash <= 0.0f)
			{
				m_flash = 0.0f;
				m_photoFlashObject.SetActive(false);

				// Opening the sharing panel here is also what pauses game time.
				if (m_capture.GetCapturedTexture() != null)
				{
					ShowSharingPanel(true, m_capture.GetCapturedTexture());
				}
				else
				{
					// Capture not ready yet, keep waiting
					m_flash = 0.01f;
				}
			}
			// The alpha follows m_flash, so it ends at 0, or at 0.01 while waiting for the
			// capture.
			m_photoFlash.color = new Color(1.0f, 1.0f, 1.0f, m_flash);
		}

		// Fires once, 15 seconds after the wait state began without a result.
		// EnablePleaseWaitState(false) zeroes the timer.
		if (m_postingFailedTimeoutTimer > 0.0f)
		{
			m_postingFailedTimeoutTimer -= RealTime.deltaTime;
			if (m_postingFailedTimeoutTimer <= 0.0f)
			{
				EnablePleaseWaitState(false);
			}
		}
	}

	/// <summary>
	/// Turns gesture deltas into slider changes after Update has read the sliders, so they take
	/// effect on the next frame's smoothing. A turn delta of 40 moves roll by 1 in the opposite
	/// direction, and a pinch delta of 400 moves zoom by 1. The Unity Slider clamps each result to
	/// its range.
	/// </summary>
	private void LateUpdate()
	{
		float pinchDelta = 0.0f;
		float turnDelta = 0.0f;

		DetectTouchMovement.Calculate();

		if (Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0.0f)
		{
			pinchDelta = DetectTouchMovement.pinchDistanceDelta;
		}

		if (Mathf.Abs(DetectTouchMovement.turnAngleDelta) > 0.0f)
		{
			turnDelta = DetectTouchMovement.turnAngleDelta;
		}

		m_rollSlider.value += -(turnDelta / 40.0f);
		m_zoomSlider.value += pinchDelta / 400.0f;
	}

	/// <summary>
	/// Resets to pose 0 with instant set, which clears the stance animation and snaps the stance
	/// camera. Only then do the knight and camera return to the default front-end setup.
	/// </summary>
	public override void Exit()
	{
		m_currentPose = 0;
		SetPose(m_currentPose, true);

		FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null, true);
		FrontEnd.GetInstance().EnablePhotoModeCamera(false, string.Empty, string.Empty);

		if (m_capture != null)
		{
			// Discard runs on each exit, but m_capture itself is kept, so the next Enter reuses
			// it.
			m_capture.Discard();
		}

		base.Exit();

		s_instance = null;
	}

	/// <summary>
	/// Wraps from 5 back to 0. DecPose wraps from 0 to 5.
	/// </summary>
	public void IncPose()
	{
		m_currentPose++;
		if (m_currentPose > k_numPoses - 1)
		{
			m_currentPose = 0;
		}
		SetPose(m_currentPose, false);
	}

	public void DecPose()
	{
		m_currentPose--;
		if (m_currentPose < 0)
		{
			m_currentPose = k_numPoses - 1;
		}
		SetPose(m_currentPose, false);
	}

	/// <summary>
	/// The label uses idx + 1 before the swap, so pose index 2 reads as stance 3 of 6 while the
	/// animation and camera get stance 5.
	/// </summary>
	private void SetPose(int idx, bool instant = false)
	{
		m_poseLabel.text = string.Format(GameText.Get("STR_STANCE_X_OF_Y"), (idx + 1).ToString(), k_numPoses.ToString());

		// Only the instant reset to pose 0 from Exit clears the animation. The non-instant pose 0
		// from Enter plays stance 0.
		if (idx == 0 && instant)
		{
			WargearManager.GetInstance().ClearStanceAnim();
		}
		else
		{
			// Stances 2 and 5 are shown in swapped order
			if (idx == 2)
			{
				idx = 5;
			}
			else if (idx == 5)
			{
				idx = 2;
			}
			WargearManager.GetInstance().SetStanceAnim(idx);
		}

		// The camera manager gets the swapped index, so it matches the animation.
		KnightPhotoStanceCameraManager.GetInstance().SetStance(idx, instant);
	}

	/// <summary>
	/// Does nothing while a flash is fading or waiting for a capture. Otherwise it sets up the
	/// capture's overlay, starts the capture and shows the flash at full opacity; Update handles
	/// the rest.
	/// </summary>
	public void TakePhoto()
	{
		if (m_flash <= 0.0f)
		{
			if (m_capture != null)
			{
				m_capture.GetOverlay().Setup();
				m_capture.DoCapture();
			}

			m_photoFlashObject.SetActive(true);
			m_flash = 1.0f;
			m_photoFlash.color = new Color(1.0f, 1.0f, 1.0f, m_flash);
		}
	}

	/// <summary>
	/// Switches between framing and sharing. Enabling sets Time.timeScale to 0 and disabling sets
	/// it to 1, so time stays paused until this is called with false. Both directions leave the
	/// please-wait state off and its timeout cleared.
	/// </summary>
	private void ShowSharingPanel(bool enable, Texture2D captureTexture = null)
	{
		s_sharingPanelActive = enable;

		Time.timeScale = enable ? 0.0f : 1.0f;

		// Null when closing, which empties the preview.
		m_captureDisplay.texture = captureTexture;

		EnablePleaseWaitState(false);

		foreach (GameObject root in m_takePhotoRoots)
		{
			root.SetActive(!enable);
		}

		foreach (GameObject root in m_sharingPanelRoots)
		{
			root.SetActive(enable);
		}
	}

	/// <summary>
	/// Swaps the normal sharing buttons for the wait display, and arms or clears the 15 second
	/// fallback that Update counts down.
	/// </summary>
	private void EnablePleaseWaitState(bool enable)
	{
		m_sharingPanelNormal.SetActive(!enable);
		m_sharingPanelPleaseWait.SetActive(enable);

		if (enable)
		{
			m_postingFailedTimeoutTimer = k_postingFailedTimeout;
		}
		else
		{
			m_postingFailedTimeoutTimer = 0.0f;
		}
	}

	/// <summary>
	/// Without a connection it queues the listed no-connection dialog. Otherwise it only asks for
	/// confirmation; the upload starts in PostPhoto_Facebook_Confirm.
	/// </summary>
	public void PostPhoto_Facebook()
	{
		if (!PTInternet.IsConnected())
		{
			PTUIDialogDefinition dialogDef = PTUIDialogManager.GetListedDialogDef("DialogDef_NoConnectionToFacebook");
			PTUIDialogManager.QueueDialog(dialogDef, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
		}
		else
		{
			PTUIDialogManager.QueueDialog(m_postToFBConfirmDialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
		}
	}

	/// <summary>
	/// The permission result arrives at the static PostPhoto_Facebook_OnGetPermissions. If nothing
	/// arrives, the timeout in Update clears the wait state.
	/// </summary>
	public void PostPhoto_Facebook_Confirm()
	{
		PTFacebookInterface.GetInstance().RequestPublishPermissions(new PTFacebookInterface.PublishPermissionRequestDelegate(PostPhoto_Facebook_OnGetPermissions));
		EnablePleaseWaitState(true);
	}

	/// <summary>
	/// Does nothing if the screen has exited. On success it uploads the capture, encoded as JPG, as
	/// the image field of a form posted to me/photos. The wait state stays up until
	/// PostPhoto_Facebook_PostCallback runs.
	/// </summary>
	public static void PostPhoto_Facebook_OnGetPermissions(bool success)
	{
		if (s_instance != null)
		{
			if (success)
			{
				WWWForm form = new WWWForm();
				form.AddBinaryData("image", s_instance.GetCapture().GetCaptureAsJPG(), "Freeblade.jpg");
				FB.API("me/photos", Facebook.HttpMethod.POST, new Facebook.FacebookDelegate(PostPhoto_Facebook_PostCallback), form);
			}
			else
			{
				PTUIDialogManager.QueueDialog(s_instance.m_postFailDialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
				s_instance.EnablePleaseWaitState(false);
			}
		}
	}

	/// <summary>
	/// Any non-null Error counts as failure. Both outcomes queue a dialog, leave the wait state and
	/// record analytics, but only success reports the take-picture quest.
	/// </summary>
	public static void PostPhoto_Facebook_PostCallback(FBResult result)
	{
		if (s_instance != null)
		{
			if (result.Error != null)
			{
				PTUIDialogManager.QueueDialog(s_instance.m_postFailDialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
				s_instance.EnablePleaseWaitState(false);
				Analytics.GetCastedInstance().RecordEvent_FacebookShareKnightScreenshot("Failed");
			}
			else
			{
				PTUIDialogManager.QueueDialog(s_instance.m_postToFBSuccessDialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
				GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.TakePicture, null);
				s_instance.EnablePleaseWaitState(false);
				Analytics.GetCastedInstance().RecordEvent_FacebookShareKnightScreenshot("Success");
			}
		}
	}

	/// <summary>
	/// Runs after a result dialog and closes the sharing panel, which also unpauses time.
	/// </summary>
	public void PostPhoto_Facebook_ResultDialogDone()
	{
		s_instance.ShowSharingPanel(false, null);
	}

	/// <summary>
	/// Reports the quest as soon as sharing starts, without waiting for a result. The Facebook and
	/// generic share variants do not report it.
	/// </summary>
	public void PostPhoto_Twitter_Social()
	{
		PostPhoto_Social(PTSocialBinding.PTSocialService.Twitter);
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.TakePicture, null);
	}

	public void PostPhoto_Facebook_Social()
	{
		PostPhoto_Social(PTSocialBinding.PTSocialService.Facebook);
	}

	public void PostPhoto_TencentWeibo_Social()
	{
		PostPhoto_Social(PTSocialBinding.PTSocialService.TencentWeibo);
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.TakePicture, null);
	}

	public void PostPhoto_SinaWeibo_Social()
	{
		PostPhoto_Social(PTSocialBinding.PTSocialService.SinaWeibo);
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.TakePicture, null);
	}

	public void PostPhoto_Generic()
	{
		PostPhoto_Social(PTSocialBinding.PTSocialService.None);
	}

	/// <summary>
	/// Without a connection it shows the generic no-connection dialog and stops. With no capture
	/// object nothing happens. Otherwise it writes the image and lets SendToSocial wait for the
	/// file before sharing.
	/// </summary>
	private void PostPhoto_Social(PTSocialBinding.PTSocialService serviceType)
	{
		if (!PTInternet.IsConnected())
		{
			PTUIDialogDefinition dialogDef = PTUIDialogManager.GetListedDialogDef("DialogDef_NoConnectionGeneric");
			PTUIDialogManager.QueueDialog(dialogDef, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
		}
		else if (m_capture != null)
		{
			m_capture.SaveImage();

			SocialObject obj = new SocialObject();
			obj.filename = m_capture.GetFilename();
			obj.serviceType = serviceType;
			StartCoroutine("SendToSocial", obj);
		}
	}

	/// <summary>
	/// Leaves the sharing panel without posting, returning to framing with time unpaused.
	/// </summary>
	public void NotNowButton()
	{
		ShowSharingPanel(false, null);
	}

	/// <summary>
	/// Writes the image, then copies it to the gallery once the file exists.
	/// </summary>
	public void SavePhoto()
	{
		if (m_capture != null)
		{
			m_capture.SaveImage();
			StartCoroutine("CopyToPhotoAlbum", m_capture.GetFilename());
		}
	}

	/// <summary>
	/// Checks once per frame and yields even after the file appears, so the gallery call runs a
	/// frame later. It keeps polling until the file exists.
	/// </summary>
	private IEnumerator CopyToPhotoAlbum(string filename)
	{
		// Wait for the image to be written out
		bool fileSaved = false;
		while (!fileSaved)
		{
			if (File.Exists(filename))
			{
				fileSaved = true;
			}
			yield return null;
		}

		// Passes the file path for both parameters. True shows the success dialog; false closes
		// the sharing panel.
		if (Prime31.EtceteraAndroid.saveImageToGallery(filename, filename))
		{
			SaveToPhotoAlbumSuccess();
		}
		else
		{
			SaveToPhotoAlbumFail(filename);
		}
	}

	/// <summary>
	/// Gated on the static flag, so a save that finishes after the panel has closed, or after the
	/// screen has left, shows nothing.
	/// </summary>
	private static void SaveToPhotoAlbumSuccess()
	{
		if (s_sharingPanelActive && s_instance != null)
		{
			PTUIDialogManager.QueueDialog(s_instance.m_saveSuccessDialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
		}
	}

	/// <summary>
	/// Closes the panel once the success dialog is acknowledged.
	/// </summary>
	public void SaveToPhotoAlbumSuccessOK()
	{
		s_instance.ShowSharingPanel(false, null);
	}

	/// <summary>
	/// A failed save closes the sharing panel without showing a dialog.
	/// </summary>
	private static void SaveToPhotoAlbumFail(string filename)
	{
		if (s_sharingPanelActive && s_instance != null)
		{
			s_instance.ShowSharingPanel(false, null);
		}
	}

	/// <summary>
	/// Used by the static Facebook callback, through s_instance, to read the JPG bytes.
	/// </summary>
	public PTPhotoCapture GetCapture()
	{
		return m_capture;
	}

	/// <summary>
	/// Polls for the file like CopyToPhotoAlbum, then opens the native share intent with the path
	/// and an empty string.
	/// </summary>
	private IEnumerator SendToSocial(SocialObject obj)
	{
		// Wait for the image to be written out
		bool fileSaved = false;
		while (!fileSaved)
		{
			if (File.Exists(obj.filename))
			{
				fileSaved = true;
			}
			yield return null;
		}

		Prime31.EtceteraAndroid.shareImageWithNativeShareIntent(obj.filename, string.Empty);
		SendToSocialSuccess();
	}

	private static void SendToSocialSuccess()
	{
	}

	private static void SendToSocialFail(string error)
	{
	}
}
