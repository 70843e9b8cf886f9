// Stand-in for the Unity engine's RenderTexture: plain, it keeps what is set and draws nothing.
namespace UnityEngine
{
	public partial class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
			: this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
			: this(width, height, depth, format, RenderTextureReadWrite.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		// The target drawing and ReadPixels use; null is the screen.
		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; private set; }
		public int antiAliasing { get; set; } = 1;

		public void Release()
		{
		}

		public void DiscardContents()
		{
		}
	}
}
