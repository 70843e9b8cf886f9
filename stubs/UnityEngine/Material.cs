// Stand-in for the Unity engine's Material: plain, it keeps its shader, properties and keywords and
// draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Material : Object
	{
		readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
		readonly HashSet<string> m_Keywords = new HashSet<string>();

		Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			CopyPropertiesFromMaterial(source);
			shader = source.shader;
			name = source.name;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return Get("_Color", Color.white); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { Vector4 v = Get("_MainTex_ST", new Vector4(1f, 1f, 0f, 0f)); return new Vector2(v.z, v.w); }
			set { Vector4 v = Get("_MainTex_ST", new Vector4(1f, 1f, 0f, 0f)); m_Values[Shader.PropertyToID("_MainTex_ST")] = new Vector4(v.x, v.y, value.x, value.y); }
		}

		public void SetFloat(string name, float value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetVector(string name, Vector4 value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetColor(string name, Color value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetTexture(string name, Texture value) { m_Values[Shader.PropertyToID(name)] = value; }
		public void SetTexture(int nameID, Texture value) { m_Values[nameID] = value; }

		T Get<T>(string name, T fallback)
		{
			return Get(Shader.PropertyToID(name), fallback);
		}

		T Get<T>(int id, T fallback)
		{
			object value;
			if (!m_Values.TryGetValue(id, out value))
			{
				return fallback;
			}
			// Colours and vectors are the same four numbers to a shader.
			if (value is Color && typeof(T) == typeof(Vector4))
			{
				return (T)(object)(Vector4)(Color)value;
			}
			if (value is Vector4 && typeof(T) == typeof(Color))
			{
				return (T)(object)(Color)(Vector4)value;
			}
			return value is T ? (T)value : fallback;
		}

		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_Values.Clear();
			foreach (KeyValuePair<int, object> pair in mat.m_Values)
			{
				m_Values[pair.Key] = pair.Value;
			}
			m_Keywords.Clear();
			m_Keywords.UnionWith(mat.m_Keywords);
		}

		// Makes this pass current for GL drawing, which draws nothing here.
		public bool SetPass(int pass)
		{
			// Pass 0 always succeeds and every other pass fails, whatever the shader. Unity's
			// answer depends on whether the shader has that pass.
			return pass == 0;
		}
	}
}
