/// <summary>
/// What a news page's button does.
/// </summary>
public enum NewsAction
{
	None,
	GoToScreen,
	OpenWebsite,
	Purchase
}
