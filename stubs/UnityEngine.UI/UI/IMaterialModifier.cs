// Stand-in for uGUI's IMaterialModifier: a component that changes the material a graphic draws with.
namespace UnityEngine.UI
{
	public interface IMaterialModifier
	{
		Material GetModifiedMaterial(Material baseMaterial);
	}
}
