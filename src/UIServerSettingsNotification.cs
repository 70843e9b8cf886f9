/// <summary>
/// Notification subclass with an empty SetUp that adds no behaviour.
/// </summary>
public class UIServerSettingsNotification : UINotification
{
	public void SetUp()
	{
	}
}
