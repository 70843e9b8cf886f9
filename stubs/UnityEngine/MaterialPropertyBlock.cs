// Stand-in for the Unity engine's MaterialPropertyBlock: plain, the values set are kept by property.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

		public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }
		public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			m_Values.Clear();
			foreach (KeyValuePair<int, object> pair in other.m_Values)
			{
				m_Values[pair.Key] = pair.Value;
			}
		}
	}
}
