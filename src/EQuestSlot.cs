/// <summary>
/// The quest slots a quest may fill.
/// </summary>
public enum EQuestSlot
{
	Progress,
	AlwaysOn,
	Daily,
	Weekly,
	VIP
}
