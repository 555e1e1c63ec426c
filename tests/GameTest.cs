using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as host/ does, on the repository's Resources with tests/data/Resources laid over them,
// into a fresh save folder; the engine's log errors are kept in Errors.
public abstract class GameTest : IDisposable
{
	static string resources;
	protected readonly string Saves = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter Errors = new StringWriter();
	readonly TextWriter stderr = System.Console.Error;

	protected static string Resources
	{
		get
		{
			if (resources == null) {
				string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
				string dir = Path.Combine(Path.GetTempPath(), "game-test-resources-" + Guid.NewGuid().ToString("N"));
				Copy(Path.Combine(root, "Resources"), dir);
				Copy(Path.Combine(root, "tests/data/Resources"), dir);
				resources = dir;
			}
			return resources;
		}
	}

	static void Copy(string from, string to)
	{
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
			string target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
	}

	protected GameTest()
	{
		Reset();
		System.Console.SetError(Errors);
	}

	// An empty scene, as in a new process: an earlier boot left Main's static links to its destroyed singletons.
	protected static void Reset()
	{
		Engine.Reset();
		foreach (System.Reflection.FieldInfo f in typeof(Main).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
			if (!f.IsLiteral) f.SetValue(null, null);
	}

	protected void Boot()
	{
		Host.Boot(Resources, Saves);
	}

	protected string Run(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines)
			Host.Execute(line, output);
		return output.ToString();
	}

	public void Dispose()
	{
		Engine.Reset();
		System.Console.SetError(stderr);
		if (Directory.Exists(Saves))
			Directory.Delete(Saves, true);
	}
}
