// Stand-in for TextMeshPro's TextMeshProFont: a font asset and the material it draws with.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProFont : ScriptableObject
	{
		public Material material;
	}
}
