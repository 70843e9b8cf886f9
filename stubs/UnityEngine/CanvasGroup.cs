// Stand-in for the Unity engine's CanvasGroup: plain, it keeps its alpha and flags.
namespace UnityEngine
{
	public partial class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}
