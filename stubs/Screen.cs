// Stand-in for Unity's Screen (size set by SetResolution, default 1280x720 at 96 dpi), Resolution, Display,
// SleepTimeout, QualitySettings and SystemInfo.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int w, h;

		static Screen() { Reset(); }

		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = w, height = h, refreshRate = 60 }; } }

		/// <summary>
		/// Width and height change at once here, while Unity applies a new resolution only when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			w = width;
			h = height;
			fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			SetResolution(1280, 720, false);
			sleepTimeout = SleepTimeout.SystemSetting;
			QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1, true);
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	// The display is the screen.
	public class Display
	{
		public static Display[] displays = { new Display() };
		public int systemWidth { get { return Screen.width; } }
		public int systemHeight { get { return Screen.height; } }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class QualitySettings
	{
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		/// <summary>
		/// Sets nothing in this stub; Unity switches the quality level.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}

	public sealed class SystemInfo
	{
		public static int systemMemorySize { get { return 8192; } }
		public static string deviceModel { get { return "PC"; } }
	}
}
