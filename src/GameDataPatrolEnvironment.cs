using System.Xml;

/// <summary>
/// One place a patrol can be played, read from a PatrolEnvironment element of the GameData XML:
/// ID (as "RS"), Env (the scene, as "[RSPatrol]"), Image (the loading image) and PostFX. Used
/// while a patrol has it.
/// </summary>
public class GameDataPatrolEnvironment
{
	public GameDataPatrolEnvironment(XmlElement xml, int index)
	{
		m_index = index;
		m_envID = XmlUtil.GetString(xml, "ID", string.Empty);
		m_envScene = XmlUtil.GetString(xml, "Env", string.Empty);
		m_loadingImage = XmlUtil.GetString(xml, "Image", string.Empty);
		m_postFXConfigID = XmlUtil.GetString(xml, "PostFX", string.Empty);
	}

	public int GetIndex()
	{
		return m_index;
	}

	public string GetEnvID()
	{
		return m_envID;
	}

	public string GetEnvScene()
	{
		return m_envScene;
	}

	public string GetLoadingImage()
	{
		return m_loadingImage;
	}

	public string GetPostFXConfigID()
	{
		return m_postFXConfigID;
	}

	public bool GetUsed()
	{
		return m_numHolders > 0;
	}

	/// <summary>
	/// Counts the patrols holding it, so a patrol letting it go frees it only once no other
	/// patrol (as after a load that swapped them) still holds it.
	/// </summary>
	public void SetUsed(bool used)
	{
		m_numHolders = used ? m_numHolders + 1 : System.Math.Max(0, m_numHolders - 1);
	}

	private int m_index;
	private string m_envID;
	private string m_envScene;
	private string m_loadingImage;
	private string m_postFXConfigID;
	private int m_numHolders;
}
