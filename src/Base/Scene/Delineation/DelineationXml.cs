using System.Collections.Generic;
using System.Xml.Serialization;

namespace Base.Scene.Delineation
{
	// Root of Texts/AllLocations, Texts/preInventory and Texts/<hero>Controller. A document
	// without an attributes element is rejected.
	public class XmlList
	{
		public List<string> attributes;
		public XmlBundleText[] nameBundle;
		public XmlBundleText[] objectBundle;
	}

	public class XmlBundleText
	{
	}

	// Root of Scenarios/<Location>/actions. The three action tables hold objects keyed by
	// object name (scenarioString, toObjectString) or by attribute (defaultScenarios); the scripts
	// and the action tables may be left out.
	public class XmlActions
	{
		public string defaultActions;
		public List<string> start;
		public string endScenario = "";
		public string after30sec = "";
		[XmlArrayItem("object")]
		public List<XmlObjectActions> scenarioString = new List<XmlObjectActions>();
		[XmlArrayItem("object")]
		public List<XmlObjectActions> defaultScenarios = new List<XmlObjectActions>();
		[XmlArrayItem("object")]
		public List<XmlObjectActions> toObjectString = new List<XmlObjectActions>();
	}

	public class XmlObjectActions
	{
		[XmlAttribute]
		public string name;
		[XmlElement("line")]
		public List<XmlActionScenario> scenario = new List<XmlActionScenario>();
	}

	// One script for an action (an Action name); with an item it plays when that item is used on
	// the object.
	public class XmlActionScenario
	{
		[XmlAttribute]
		public string action;
		[XmlAttribute]
		public string item;
		[XmlText]
		public string scenario;
	}

	// An action read from XML, as SetDefault hands it to SceneObjectActions.scenarioString; name is
	// the item of an item-on-object script, else null.
	[System.Serializable]
	public class SceneObjectActionScenario
	{
		public string name;
		public Action action;
		public string scenario;
	}
}
