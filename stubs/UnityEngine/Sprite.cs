// Stand-in for the Unity engine's Sprite: plain, a region of a texture that draws nothing.
namespace UnityEngine
{
	public partial class Sprite : Object
	{
		Sprite()
		{
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public Vector4 border { get; private set; }

		const float k_PixelsPerUnit = 100f;

		// pivot is given as a share of the rect and kept in pixels, as the engine does.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.name = texture != null ? texture.name : "";
			return sprite;
		}
	}
}
