// Stand-in for uGUI's StandaloneInputModule: the mouse and keyboard input module; keeps its settings.
namespace UnityEngine.EventSystems
{
	public class StandaloneInputModule : BaseInputModule
	{
		private bool m_AllowActivationOnMobileDevice;

		protected StandaloneInputModule()
		{
		}

		public bool allowActivationOnMobileDevice
		{
			get { return m_AllowActivationOnMobileDevice; }
			set { m_AllowActivationOnMobileDevice = value; }
		}
	}
}
