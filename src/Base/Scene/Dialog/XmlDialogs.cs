using System.Collections.Generic;
using System.Xml.Serialization;

namespace Assets.Project.Scripts.Base.Scene.Dialog
{
	// Root of Scenarios/<Location>/dialogs: the location's dialogs.
	public class XmlDialogs
	{
		[XmlElement("dialog")]
		public List<DialogItems> dialog = new List<DialogItems>();
	}

	// One dialog: runDialog names it, its lines are the choices in file order.
	public class DialogItems
	{
		[XmlAttribute]
		public string name;
		[XmlElement("line")]
		public List<DialogItem> line = new List<DialogItem>();
	}

	// One choice: text is its strings key (also its id), the element text is the script it plays;
	// an exit line ends the dialog.
	public class DialogItem
	{
		[XmlAttribute]
		public string text;
		[XmlAttribute]
		public bool enabled = true;
		[XmlAttribute]
		public bool exit;
		[XmlText]
		public string scenario;
	}
}
