// The start: a console program that does Unity's part for this game on the stand-in in stubs/.
// It points the stand-in at the Resources and save folders, creates the boot scene's objects,
// runs frames and drives the pointer and the keys from typed lines (see README.md).
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Host
{
	public const float Frame = 1f / 30f;

	// The boot scene: a camera with MainCamera, and "main" with Main and its child Music; the mobile scene's Main has
	// mobileMode set in its inspector.
	public static void Boot(string resources, string saves, bool mobile = false)
	{
		Engine.ResourcesPath = resources;
		Engine.PersistentDataPath = saves;
		Engine.StreamingAssetsPath = Path.Combine(resources, "..", "StreamingAssets");
		Directory.CreateDirectory(saves);
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>().orthographic = true;
		camera.AddComponent<MainCamera>();
		GameObject main = new GameObject("main");
		main.SetActive(false);
		global::Main game = main.AddComponent<global::Main>();
		typeof(global::Main).GetField("mobileMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, mobile);
		GameObject music = new GameObject("Music");
		music.transform.SetParent(main.transform);
		music.AddComponent<Music>().musicAudioSource = music.AddComponent<AudioSource>();
		main.SetActive(true);
		Engine.Step(Frame);
	}

	public static void Wait(float seconds)
	{
		for (float t = 0; t < seconds; t += Frame)
			Engine.Step(Frame);
	}

	static void Pointer(string[] a, int button, bool held)
	{
		if (a.Length >= 3)
			Input.SetMousePosition(new Vector3(float.Parse(a[1]), float.Parse(a[2]), 0));
		Input.SetMouseButton(button, held);
		Engine.Step(Frame);
	}

	// Runs one typed line; returns false when the run should end.
	public static bool Execute(string line, TextWriter output)
	{
		string[] a = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0)
			return true;
		switch (a[0].ToLowerInvariant()) {
		case "click": Pointer(a, 0, true); Pointer(a, 0, false); break;
		case "rclick": Pointer(a, 1, true); Pointer(a, 1, false); break;
		case "press": Pointer(a, 0, true); break;
		case "release": Pointer(a, 0, false); break;
		case "move":
			Input.SetMousePosition(new Vector3(float.Parse(a[1]), float.Parse(a[2]), 0));
			Engine.Step(Frame);
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
			Input.SetKey(key, true);
			Engine.Step(Frame);
			Input.SetKey(key, false);
			Engine.Step(Frame);
			break;
		case "wait": Wait(a.Length > 1 ? float.Parse(a[1]) : 1f); break;
		case "print": output.Write(Screenshot()); break;
		case "example": if (a.Length < 2 || !Examples.Run(a[1], output)) output.WriteLine("examples: Benchmark03, VertexShakeB"); break;
		case "quit": return false;
		default: output.WriteLine("commands: click x y, rclick x y, press x y, release x y, move x y, key K, wait s, print, example N, quit"); break;
		}
		return !Engine.QuitRequested;
	}

	// What is on screen: the active objects with their texts, and what OnGUI drew last frame.
	public static string Screenshot()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject root in Engine.Roots())
			Print(root.transform, 0, sb);
		foreach (string drawn in GUI.Drawn)
			sb.AppendLine("gui " + drawn);
		return sb.ToString();
	}

	static void Print(Transform t, int depth, StringBuilder sb)
	{
		if (!t.gameObject.activeSelf)
			return;
		sb.Append(' ', depth * 2).Append(t.name);
		TextMesh textMesh = t.GetComponent<TextMesh>();
		TMPro.TextMeshPro tmp = t.GetComponent<TMPro.TextMeshPro>();
		UnityEngine.UI.Text text = t.GetComponent<UnityEngine.UI.Text>();
		string s = textMesh ? textMesh.text : tmp ? tmp.text : text ? text.text : null;
		if (!string.IsNullOrEmpty(s))
			sb.Append(" \"").Append(s.Replace("\n", "\\n")).Append('"');
		sb.AppendLine();
		for (int i = 0; i < t.childCount; ++i)
			Print(t.GetChild(i), depth + 1, sb);
	}

	// The command line: [--mobile] [Resources folder] [save folder].
	public static void Start(string[] args)
	{
		bool mobile = Array.IndexOf(args, "--mobile") >= 0;
		args = Array.FindAll(args, a => a != "--mobile");
		string resources = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "../../../../Resources");
		string saves = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "saves");
		Boot(Path.GetFullPath(resources), Path.GetFullPath(saves), mobile);
	}

	public static void Main(string[] args)
	{
		Start(args);
		string line;
		while ((line = System.Console.ReadLine()) != null && Execute(line, System.Console.Out)) {}
	}
}
