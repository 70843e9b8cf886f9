// Stand-in for the Unity engine's GL: plain, immediate drawing that draws nothing; it checks that
// Begin and End pair up and that the matrix stack balances.
using System;

namespace UnityEngine
{
	public static partial class GL
	{
		public const int QUADS = 7;

		static bool s_Drawing;
		static int s_MatrixDepth;

		public static void Begin(int mode)
		{
			if (s_Drawing)
			{
				throw new InvalidOperationException("GL.Begin called twice without GL.End.");
			}
			s_Drawing = true;
		}

		public static void End()
		{
			s_Drawing = false;
		}

		public static void Vertex3(float x, float y, float z)
		{
		}

		public static void TexCoord(Vector3 v)
		{
		}

		public static void Color(Color c)
		{
		}

		public static void PushMatrix()
		{
			s_MatrixDepth++;
		}

		public static void PopMatrix()
		{
			if (s_MatrixDepth == 0)
			{
				throw new InvalidOperationException("GL.PopMatrix: matrix stack empty.");
			}
			s_MatrixDepth--;
		}

		public static void LoadOrtho()
		{
		}
	}
}
