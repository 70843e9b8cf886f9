// Stand-in for the Unity engine's SerializeField attribute: marks a private field as saved with its object.
// (Needed by the uGUI stand-in until the engine's attributes land; the lead folds this in.)
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute
	{
	}
}
