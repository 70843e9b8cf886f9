// Stand-in for the Unity engine's MaterialPropertyBlock: plain, the values set are kept by property.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

		public bool isEmpty { get { return m_Values.Count == 0; } }

		public void Clear() { m_Values.Clear(); }

		public void SetFloat(string name, float value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
		public void SetVector(string name, Vector4 value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }
		public void SetColor(string name, Color value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
		public void SetTexture(string name, Texture value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetTexture(int nameID, Texture value) { m_Values[nameID] = value; }

		public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return Get<float>(nameID); }
		public Vector4 GetVector(string name) { return Get<Vector4>(Shader.PropertyToID(name)); }
		public Vector4 GetVector(int nameID) { return Get<Vector4>(nameID); }
		public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return Get<Color>(nameID); }
		public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name)); }

		T Get<T>(int id)
		{
			object value;
			return m_Values.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}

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
