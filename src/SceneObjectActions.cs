/*
 * Holds the script strings an object offers for each kind of action and hands them out in
 * rotation. Each Scenarios value pairs a list with a cursor that is reduced modulo the list length
 * before use, so the cursor stays in range even if the list changes size. Entries in
 * scenarioString are folded into the per-action fields and toObjectString on the first
 * GetScenarioString or GetScenarioToObjectString call, after which scenarioString is null.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class SceneObjectActions
{
	[Serializable]
	public struct Scenarios
	{
		public List<string> strings;
		public int currentString;
	}

	public Scenarios toClick;
	public Scenarios toCut;
	public Scenarios scenarioInHand;
	public Scenarios toWatch;
	public Scenarios toSpeak;
	public Scenarios toUse;
	public Scenarios toTake;
	public Scenarios toWalk;
	public Scenarios toGive;
	public Scenarios toWatchP;
	public Scenarios toSpeakP;
	public Scenarios toUseP;
	public Scenarios toTakeP;
	public Scenarios toWalkP;
	public Scenarios toGiveP;
	public Scenarios toWatchV;
	public Scenarios toSpeakV;
	public Scenarios toUseV;
	public Scenarios toTakeV;
	public Scenarios toWalkV;
	public Scenarios toGiveV;
	public Scenarios toWatchA;
	public Scenarios toSpeakA;
	public Scenarios toUseA;
	public Scenarios toTakeA;
	public Scenarios toWalkA;
	public Scenarios toGiveA;
	public Scenarios toVich;
	public Scenarios defaultScenarios;

	public List<string> attributes = new List<string>();
	//для Base.Scene.ToObject
	public List<Base.Scene.Delineation.ToObject> toObjectString;
	//для Base.Scene.ToAttributes.ToAttributes toAttributeString
	public List<Base.Scene.Delineation.ToAttributes> toAttributeString;
	// actions read from XML by Delineation.SetDefault, moved into the lists above on first read
	public List<Base.Scene.Delineation.SceneObjectActionScenario> scenarioString;
	/// <summary>
	/// Each cursor is shared across every name in toAttributeString or toObjectString respectively,
	/// so a call for one name moves the position used for the next name.
	/// </summary>
	int toAttributeCurrentString;
	int toObjectCurrentString;

	/// <summary>
	/// Returns the next script for the item name used on this object, cycling through its toAction
	/// list. Returns null when the name is null or unknown, or when it has no scripts.
	/// </summary>
	public string GetScenarioToObjectString(string name)
	{
		MergeScenarioString();
		if(name == null)
		{
			return null;
		}
		if(toObjectString == null || toObjectString.Count <= 0)
		{
			return null;
		}
		for(int i=0;i<toObjectString.Count;i++)
		{
			if(toObjectString[i].name == name)
			{
				if(toObjectString[i].toAction.Count <= 0)
				{
					return null;
				}
				// Example: cursor 5 with 3 scripts becomes 2, script 2 is returned, and the cursor
				// moves to 3, which the next call wraps to 0.
				toObjectCurrentString %= toObjectString[i].toAction.Count;
				return toObjectString[i].toAction[toObjectCurrentString++];
			}
		}
		return null;
	}

	/// <summary>
	/// Same rotation over toAttributeString, but scenarioString is not merged first.
	/// </summary>
	public string GetScenarioToAttributeString(string name)
	{
		if(name == null)
		{
			return null;
		}
		if(toAttributeString == null || toAttributeString.Count <= 0)
		{
			return null;
		}
		for(int i=0;i<toAttributeString.Count;i++)
		{
			if(toAttributeString[i].name == name)
			{
				if(toAttributeString[i].toAttribute.Count <= 0)
				{
					return null;
				}
				toAttributeCurrentString %= toAttributeString[i].toAttribute.Count;
				return toAttributeString[i].toAttribute[toAttributeCurrentString++];
			}
		}
		return null;
	}

	// An entry with a name is a script for that item used on this object (toObjectString); the
	// others go to the Scenarios field named like their action.
	void MergeScenarioString()
	{
		if (scenarioString == null)
			return;
		foreach (var s in scenarioString)
		{
			if (!string.IsNullOrEmpty(s.name))
			{
				if (toObjectString == null)
					toObjectString = new List<Base.Scene.Delineation.ToObject>();
				var toObject = toObjectString.Find(x => x.name == s.name);
				if (toObject == null)
					toObjectString.Add(toObject = new Base.Scene.Delineation.ToObject { name = s.name, toAction = new List<string>() });
				toObject.toAction.Add(s.scenario);
				continue;
			}
			// Reflection looks up a public field whose name equals the action's name, so each
			// action used in scenarioString needs a Scenarios field of that name.
			var field = typeof(SceneObjectActions).GetField(s.action.ToString());
			Scenarios scenarios = (Scenarios)field.GetValue(this);
			if (scenarios.strings == null)
				scenarios.strings = new List<string>();
			scenarios.strings.Add(s.scenario);
			// GetValue returns a boxed copy of the struct, so SetValue is needed to store a newly
			// created list.
			field.SetValue(this, scenarios);
		}
		// Clearing the list makes later calls skip the merge, so entries are added only once.
		scenarioString = null;
	}

	/// <summary>
	/// Wraps the cursor modulo the list length and returns the scenario there. advance then moves
	/// the cursor on, while false only peeks. The ref parameter makes both updates land in the
	/// field itself. Example: with 2 strings, cursor 3 becomes 1, that string is returned, and the
	/// cursor becomes 2 when advancing.
	/// </summary>
	private string SelectScenario(ref Scenarios scenarios, bool advance)
	{
		if (scenarios.strings == null || scenarios.strings.Count <= 0)
		{
			return null;
		}
		scenarios.currentString %= scenarios.strings.Count;
		string ret = scenarios.strings[scenarios.currentString];
		if (advance)
			++scenarios.currentString;
		return ret;
	}
	/// <summary>
	/// Maps the action to its field. An action with no case returns null, as does a missing or
	/// empty list.
	/// </summary>
	public string GetScenarioString(Action currentAction, bool advance)
	{
		MergeScenarioString();
		switch (currentAction)
		{
			case Action.toClick:
				return SelectScenario(ref toClick, advance);
			case Action.toWatch:
				return SelectScenario(ref toWatch, advance);
			case Action.toSpeak:
				return SelectScenario(ref toSpeak, advance);
			case Action.toUse:
				return SelectScenario(ref toUse, advance);
			case Action.toTake:
				return SelectScenario(ref toTake, advance);
			case Action.toWalk:
				return SelectScenario(ref toWalk, advance);
			case Action.toGive:
				return SelectScenario(ref toGive, advance);
			case Action.toVich:
				return SelectScenario(ref toVich, advance);
			case Action.toWatchP:
				return SelectScenario(ref toWatchP, advance);
			case Action.toSpeakP:
				return SelectScenario(ref toSpeakP, advance);
			case Action.toUseP:
				return SelectScenario(ref toUseP, advance);
			case Action.toTakeP:
				return SelectScenario(ref toTakeP, advance);
			case Action.toWalkP:
				return SelectScenario(ref toWalkP, advance);
			case Action.toGiveP:
				return SelectScenario(ref toGiveP, advance);
			case Action.toWatchV:
				return SelectScenario(ref toWatchV, advance);
			case Action.toSpeakV:
				return SelectScenario(ref toSpeakV, advance);
			case Action.toUseV:
				return SelectScenario(ref toUseV, advance);
			case Action.toTakeV:
				return SelectScenario(ref toTakeV, advance);
			case Action.toWalkV:
				return SelectScenario(ref toWalkV, advance);
			case Action.toGiveV:
				return SelectScenario(ref toGiveV, advance);
			case Action.toWatchA:
				return SelectScenario(ref toWatchA, advance);
			case Action.toSpeakA:
				return SelectScenario(ref toSpeakA, advance);
			case Action.toUseA:
				return SelectScenario(ref toUseA, advance);
			case Action.toTakeA:
				return SelectScenario(ref toTakeA, advance);
			case Action.toWalkA:
				return SelectScenario(ref toWalkA, advance);
			case Action.toGiveA:
				return SelectScenario(ref toGiveA, advance);
			case Action.defaultScenarios:
				return SelectScenario(ref defaultScenarios, advance);
			case Action.scenarioInHand:
				return SelectScenario(ref scenarioInHand, advance);
			case Action.toCut:
				return SelectScenario(ref toCut, advance);
			default:
				return null;
		}
	}
}
