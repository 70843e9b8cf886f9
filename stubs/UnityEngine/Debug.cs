// Stand-in for the Unity engine's Debug: messages go to the console (warnings and errors to stderr) and to
// Application's log callbacks; the line drawing draws nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		[ThreadStatic]
		static bool s_inCallback;

		public static bool isDebugBuild
		{
			// Always false in this stub; Unity answers true in the editor and in development
			// builds.
			get { return false; }
		}

		static void Write(object message, LogType type, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log)
			{
				Console.Out.WriteLine(text);
			}
			else
			{
				Console.Error.WriteLine(type + ": " + text);
				if (type == LogType.Exception && stackTrace != null)
				{
					Console.Error.WriteLine(stackTrace);
				}
			}
			if (s_inCallback)
			{
				return;
			}
			s_inCallback = true;
			try
			{
				Application.RaiseLog(text, stackTrace ?? "", type);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Exception in a log callback: " + e);
			}
			finally
			{
				s_inCallback = false;
			}
		}

		public static void Log(object message)
		{
			Write(message, LogType.Log, "");
		}

		public static void LogWarning(object message)
		{
			Write(message, LogType.Warning, Environment.StackTrace);
		}

		public static void LogError(object message)
		{
			Write(message, LogType.Error, Environment.StackTrace);
		}

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
		}

		/// <summary>
		/// Context is ignored here; Unity ties the console entry to that object.
		/// </summary>
		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}
	}
}
