using UnityEngine;

public class Preloader : MonoBehaviour 
{

	private static Preloader s_instance;
	public OBBManager m_OBBManager;
	public GameObject m_uiRootDownloadingOBB;
	public GameObject m_uiPermissionRequestBackground;
	public GameObject m_uiRootPermissionReRequest;
	public GameObject m_uiRootPermisionBlocked;
	public PreloaderLocs m_preloaderLocalisation;

	private bool m_permissionsOK = false;
	
	// stuff to do with hacking up the android permissions system
	// because the user might say deny so many times that the dialog
	// won't come up again
	private string m_requiredPermission= "android.permission.WRITE_EXTERNAL_STORAGE";
	private bool m_permissionFirstTime = false;
	private int m_firstTimePermissionRequests = 0;
	private PTAndroid.PermissionState m_permissionState = PTAndroid.PermissionState.Invalid;

	private void Awake()
	{
		// The last Preloader to wake becomes the instance.
		s_instance = this;
	}
	
	public static Preloader GetInstance()
	{
		return s_instance;
	}

	public PreloaderLocs GetLocsInstance()
	{
		return m_preloaderLocalisation;
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	private void Update()
	{
		if (!m_permissionsOK)
		{ 
			// Permission is polled each frame until granted. The OBB download starts only after
			// that, and it starts exactly once.
			m_permissionsOK = CheckPermissions();
			if (m_permissionsOK)
			{
				m_OBBManager.Begin();
				m_uiRootDownloadingOBB.SetActive( true );
			}
			else 
			{
				// Back quits only while permission is missing; during the download it is ignored.
				if (Global.BackButtonPressed())
				{
					Application.Quit();
				}
			}
		}
		else 
		{
			if (m_OBBManager.IsDone())
			{
				// A player whose prologue is not done plays it first: the boot's loading screen loads its
				// level instead of the front end (BeginPrologue ignores a second call).
				if (!GameData.GetInstance().IsPrologueDone())
				{
					GameData.GetInstance().BeginPrologue();
					Global.SetNextScene(GameData.GetInstance().GetSelectedLevel().GetEnvScene());
				}
				// Polled every frame, so this can run more than once before the scene switch.
				Application.LoadLevel("BootScene");			
			}
		}
	}
	
	/// <summary>
	/// Allowed hides the permission UI but leaves the download UI as it is.
	/// </summary>
	private void RefreshUIState()
	{
		switch (m_permissionState)
		{	
		case PTAndroid.PermissionState.Denied: // request denied, but we can still show some UI (I think it's because android is assuming we're going to try again)
			m_uiPermissionRequestBackground.SetActive( true );
			m_uiRootDownloadingOBB.SetActive( false );
			m_uiRootPermissionReRequest.SetActive( false );
			m_uiRootPermisionBlocked.SetActive( true );
			break;
		
		case PTAndroid.PermissionState.NotAllowed: // failed - either user chose 'never show dialog again' or system has stopped offering us the dialog because we've made too many requests
		case PTAndroid.PermissionState.NotKnown: 
			m_uiPermissionRequestBackground.SetActive( true );
			m_uiRootDownloadingOBB.SetActive( false );
			m_uiRootPermissionReRequest.SetActive( true );
			m_uiRootPermisionBlocked.SetActive( false );
			break;
		
		case PTAndroid.PermissionState.Allowed: // as it should be - normal  state for a phone that's used for a while i.e. once the permission system is bedded in	
		default:
			m_uiPermissionRequestBackground.SetActive( false );
			m_uiRootPermissionReRequest.SetActive( false );
			m_uiRootPermisionBlocked.SetActive( false );
			break;
		}
	}
	
	public bool CheckPermissions()
	{
		PTAndroid.PermissionState ps = PTAndroid.GetPermissionState(m_requiredPermission);
		
		// UI and first-time tracking react only to state changes, not to every frame's poll.
		if (ps != m_permissionState) // should mean we are requesting permission for the first time this gameload
		{
			m_permissionState = ps;
			RefreshUIState();
			
			// The stored first-time flag is cleared on the first change after a first-time
			// request.
			if (m_permissionFirstTime) // whatever the response to first time request is we can consider ourselves no longer the first thime
			{								
				m_permissionFirstTime = false;
				PTAndroid.ClearFirstTimePermissionState(m_requiredPermission);
			}
			
			if (m_permissionState == PTAndroid.PermissionState.NotKnown) // state has gone to not known i.e. should be first time request
			{
				m_permissionFirstTime = true;
			}
		}
		return (ps == PTAndroid.PermissionState.Allowed);
	}
		
	public void ReRequestPermissionsButton ()
	{
		// Request code 0 is passed and is not checked anywhere here.
		string[] perms = new string[] { m_requiredPermission };
		PTAndroid.RequestPermission(perms, 0);
			
		if (m_permissionFirstTime) // we've explicitly made another request, maybe we won't get the system dialog so we have to stop treating as first time
		{
			m_firstTimePermissionRequests++;
			// After the second explicit retry during a first-time flow, first-time tracking is
			// dropped.
			if (m_firstTimePermissionRequests > 1)
			{
				m_permissionFirstTime = false;
				PTAndroid.ClearFirstTimePermissionState(m_requiredPermission);
			}
		}
	}
	
	public void QuitButton ()
	{
		Application.Quit();
	}
}
