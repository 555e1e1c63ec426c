/*
 * Loads a language-specific text resource of "name text" lines into an array of records and looks
 * strings up by integer id. On each line, anything after "//" is removed and the rest is trimmed.
 * The first space-separated token is the name: it is parsed as a number or else hashed with
 * Utils.GetHashPositive, and the part before its first underscore is hashed into a group label.
 * Lookups by id start at firstString and wrap around; index queries find the first or last record
 * whose id or label matches. Initialize must run before any lookup.
 */
using System;
using UnityEngine;

public class Strings : MonoBehaviour, StringsInterface
{
	private ScenarioString[] strings;
	int numStrings;
	int firstString;

	public void Initialize()
	{
		string fileName = null;
		switch(Main.instance.language)
		{
			case Main.Lang.RU: fileName = "Texts/strings"; break;
			case Main.Lang.EN: fileName = "Texts/stringsEN"; break;
			default: Debug.LogError("strings::Initialize: [Main.instance.language] is unknown"); break;
		}
		strings = null;
		numStrings = 0;
		firstString = 0;

		TextAsset textAsset = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
		// Splits on '\n' only; the Trim below removes a trailing '\r'.
		string[] lines = textAsset.text.Split(new char[] {'\n'});
		int n = lines.Length;
		// Sized to the line count; only the first numStrings slots get filled, because comment and
		// blank lines are skipped.
		strings = new ScenarioString[n];
		numStrings = 0;
		for(int i = 0; i < n; ++i)
		{
			string line = lines[i];
			// skip word [//] and comments
			if(line.IndexOf("//") >= 0)
			{
				line = line.Remove(line.IndexOf("//"));
			}

			// skip heading and trailing spaces
			line = line.Trim();
			if(line.Length == 0) continue;

			// constant name
			int j;
			// Only a space ends the name; a tab does not.
			int delimiter = line.IndexOf(' ');
			string name = line;
			if(delimiter >= 0) name = line.Remove(delimiter);
			// skip heading and trailing spaces (is tab possiblle?)
			name = name.Trim();
			if(name.Length == 0) continue;

			// Example: "door_open" gets the label hash of "door". Names without an underscore keep
			// label 0.
			j = name.IndexOf('_');
			if(j >= 0) 
			{
				strings[numStrings].label = Utils.GetHashPositive(name.Remove(j));
			}
			// id is number
			if(!Int32.TryParse(name, out strings[numStrings].id))
			{
				// id is string constant
				strings[numStrings].id = Utils.GetHashPositive(name);	// unique id for the string
			}

			// string
			if(delimiter < 0)
			{
				strings[numStrings].text = string.Empty;
			}
			else
			{
				strings[numStrings].text = line.Substring(delimiter + 1).Trim();
				// Literal backslash-n sequences in the file become real line breaks.
				strings[numStrings].text = strings[numStrings].text.Replace("\\n", "\n");
			}
			++numStrings;
		}
	}

	/// <summary>
	/// Sets the search start to the first record with this id, or to 0 when none has it.
	/// </summary>
	public void SetFirstString(int id)
	{
		firstString = 0;
		while(firstString < numStrings)
		{
			if(id == strings[firstString].id) return;
			++firstString;
		}
		firstString = 0;
	}

	// find string starting from the current record, wrapping around to the beginning
	public string GetString(int id)
	{
		// Visits each record once, starting at firstString. With 5 records and firstString 3, the
		// order is 3,4,0,1,2. With no match, or no records, the result is null.
		for(int i = firstString; i < firstString + numStrings; ++i)
		{
			if(id == strings[i % numStrings].id) 
				return strings[i % numStrings].text;
		}
		return null;
	}
	
	/// <summary>
	/// Same wrapped search, then falls back to the scene object's name, then to the id written as
	/// digits.
	/// </summary>
	public string FindObjectName(int id)
	{
		for(int i = firstString; i < firstString + numStrings; ++i)
		{
			if(id == strings[i % numStrings].id) return strings[i % numStrings].text;
		}
		if(null != Main.scene.FindSceneObject(id))
		{
			return Main.scene.FindSceneObject(id).name;
		}
		return string.Format("{0}", id);
	}

	public string TranslateString(string label)
	{
		return GetString(Utils.GetHashPositive(label));
	}

	public string StringIDToSoundFilePath(int id)
	{
		return "Sounds/SPEECH/" + id.ToString();
	}

	public string GetStringByIndex(int index)
	{
		return strings[index].text;
	}

	/// <summary>
	/// Matching the label as well lets a group prefix's hash find the group's first record; -1
	/// means none.
	/// </summary>
	public int GetFirstStringIndex(int id)
	{
		for(int i = 0; i < numStrings; ++i)
		{
			if(id == strings[i].id || id == strings[i].label) return i;
		}
		return -1;
	}

	/// <summary>
	/// Mirror of GetFirstStringIndex that scans backward from the last record.
	/// </summary>
	public int GetLastStringIndex(int id)
	{
		for(int i = numStrings - 1; i >= 0; --i)
		{
			if(id == strings[i].id || id == strings[i].label) return i;
		}
		return -1;
	}

	private struct ScenarioString
	{
		public int id;
		public int label;
		public string text;
	}
}
