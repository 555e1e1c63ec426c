// The TextMesh Pro examples of src/TMPro/Examples as the host's part (typed command `example NAME`): each creates
// its object with the example component, runs frames on the stand-in, prints what it shows, then removes it.
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public static class Examples
{
	public static bool Run(string name, TextWriter output)
	{
		switch (name.ToLowerInvariant()) {
		case "benchmark03": Benchmark03(output); return true;
		case "vertexshakeb": VertexShakeB(output); return true;
		}
		return false;
	}

	// Benchmark03 spawns its NumberOfNPC text objects in Start: a yellow "@" at size 96, all at the origin.
	public static void Benchmark03(TextWriter output)
	{
		List<TextMeshPro> before = new List<TextMeshPro>(Object.FindObjectsOfType<TextMeshPro>());
		GameObject bench = new GameObject("Benchmark03");
		bench.AddComponent<TMPro.Examples.Benchmark03>();
		Engine.Step(Host.Frame);
		List<TextMeshPro> texts = new List<TextMeshPro>(Object.FindObjectsOfType<TextMeshPro>());
		texts.RemoveAll(before.Contains);
		output.WriteLine("Benchmark03: " + texts.Count + " TextMeshPro objects");
		foreach (TextMeshPro t in texts) {
			output.WriteLine(string.Format("  {0} \"{1}\" size {2} color {3} at {4}", t.name, t.text, t.fontSize, t.color, t.transform.position));
			Object.Destroy(t.gameObject);
		}
		Object.Destroy(bench);
		Engine.Step(Host.Frame);
	}

	// VertexShakeB redraws the text's mesh every 0.1 s: each visible character scaled about its centre, each line
	// tilted; two poses are printed as each character's centre shift and scale against the laid-out quad.
	public static void VertexShakeB(TextWriter output)
	{
		GameObject go = new GameObject("VertexShakeB");
		TextMeshPro text = go.AddComponent<TextMeshPro>();
		text.text = "Shake\nme";
		go.AddComponent<TMPro.Examples.VertexShakeB>();
		TMP_TextInfo info = text.textInfo;
		for (int pose = 1; pose <= 2; pose++) {
			Host.Wait(0.1f);
			Vector3[] shaken = text.mesh.vertices;
			output.WriteLine("VertexShakeB pose " + pose + ":");
			for (int i = 0; i < info.characterCount; i++) {
				TMP_CharacterInfo c = info.characterInfo[i];
				if (!c.isVisible)
					continue;
				Vector3[] laid = info.meshInfo[0].vertices;
				int v = c.vertexIndex;
				Vector3 shift = (shaken[v] + shaken[v + 2]) / 2 - (laid[v] + laid[v + 2]) / 2;
				float scale = (shaken[v + 2] - shaken[v]).magnitude / (laid[v + 2] - laid[v]).magnitude;
				output.WriteLine(string.Format("  '{0}' shift {1} scale {2:0.000}", text.text[i], shift, scale));
			}
		}
		Object.Destroy(go);
		Engine.Step(Host.Frame);
	}
}
