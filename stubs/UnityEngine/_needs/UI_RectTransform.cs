// Stand-in for the Unity engine's RectTransform: its rect, which the uGUI stand-in reads.
// (A placeholder until the engine's RectTransform lands; the lead folds this in.)
namespace UnityEngine
{
	public partial class RectTransform
	{
		public Rect rect
		{
			get { throw new System.NotImplementedException("the engine's RectTransform is not merged yet"); }
		}
	}
}
