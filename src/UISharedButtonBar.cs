/// <summary>
/// The button bar screens share; the latest Awake wins the static slot.
/// </summary>
public class UISharedButtonBar : UISharedButtonBarBase
{
	private static UISharedButtonBar s_Instance;

	private void Awake()
	{
		s_Instance = this;
		gameObject.SetActive( false );
		m_vInitialPos = transform.localPosition;
	}

	public static UISharedButtonBar GetInstance()
	{
		return s_Instance;
	}
}
