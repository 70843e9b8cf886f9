/// <summary>
/// A set of in-app purchase items that PTIAPs registers with the store.
/// </summary>
public interface IIAPCollection
{
	int GetNumItems();
	PTIAPItem GetPTIAPItem(int index);
}
