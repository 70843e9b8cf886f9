// Stand-in for uGUI's BaseVertexEffect: the base of the effects that change a graphic's vertices.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseVertexEffect : UIBehaviour
	{
		private Graphic m_Graphic;

		protected BaseVertexEffect()
		{
		}

		protected Graphic graphic
		{
			get
			{
				if (m_Graphic == null)
				{
					m_Graphic = GetComponent<Graphic>();
				}
				return m_Graphic;
			}
		}

		public abstract void ModifyVertices(List<UIVertex> verts);

		protected override void OnEnable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}

		protected override void OnDisable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}
	}
}
