// Stand-in for Unity's Time: game time advanced only by Engine.Step (deterministic; realtimeSinceStartup too).
namespace UnityEngine
{
	public class Time
	{
		internal static double now, real;
		static float dt, smooth;
		static int frames;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return dt; } }
		public static float smoothDeltaTime { get { return smooth; } }
		/// <summary>
		/// Fixed at 0.02 and read-only in this stub, while Unity lets fixedDeltaTime be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static int frameCount { get { return frames; } }

		internal static void Advance(float delta)
		{
			frames++;
			dt = delta;
			smooth = frames == 1 ? delta : smooth + (delta - smooth) * 0.2f;
			now += delta;
			real += delta;
		}

		internal static void Reset()
		{
			now = real = 0;
			dt = smooth = 0;
			frames = 0;
		}
	}
}
