// Stand-in for the Unity engine's Canvas: plain, it keeps its settings and draws nothing.
namespace UnityEngine
{
	public partial class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }

		// True when no other canvas is on a parent of this one.
		public bool isRootCanvas
		{
			get
			{
				Canvas[] canvases = FindObjectsOfType<Canvas>();
				for (Transform t = transform != null ? transform.parent : null; t != null; t = t.parent)
				{
					foreach (Canvas other in canvases)
					{
						if (other != this && other.transform == t)
						{
							return false;
						}
					}
				}
				return true;
			}
		}
	}
}
