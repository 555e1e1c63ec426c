// Stand-in for Unity's Application (paths from Engine, Quit sets Engine.QuitRequested) and Debug (log to the console).
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class Application
	{
		public static string persistentDataPath { get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; } }
		public static string streamingAssetsPath { get { return Engine.StreamingAssetsPath; } }
		/// <summary>
		/// Always English here; Unity reports the running system's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public sealed class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		// Without the reflection frames of the engine's message calls.
		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + string.Join("\n", Array.FindAll(exception.ToString().Split('\n'), l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_"))));
		}
		/// <summary>
		/// Draws nothing here; Unity draws the line in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
