/// <summary>
/// Size of the hole cut in the tutorial background.
/// </summary>
public enum ETutorialBackgroundHoleScale
{
	Small,
	Big,
	Giant
}
