using System.Collections.Generic;

namespace Assets.Project.Scripts.Base.Scene.Dialog
{
	// The dialogs of the current location: which one plays and which of their lines are enabled.
	// Dialogs and lines are named by the hash of their name and text key.
	public class Dialogs
	{
		public List<DialogItems> DialogItems = new List<DialogItems>();
		DialogItems playing;

		DialogItems Find(int dialogId)
		{
			return DialogItems.Find(d => Utils.GetHashPositive(d.name) == dialogId);
		}

		List<DialogItem> EnabledLines(int dialogId)
		{
			DialogItems d = Find(dialogId);
			return null == d ? new List<DialogItem>() : d.line.FindAll(l => l.enabled);
		}

		// False when there is no such dialog or none of its lines is enabled.
		public bool PlayDialog(int dialogId)
		{
			playing = Find(dialogId);
			return IsPlay();
		}

		public List<string> GetItemsDialog(int dialogId)
		{
			return EnabledLines(dialogId).ConvertAll(l => l.text);
		}

		// line indexes the list GetItemsDialog gave; returns the chosen line's script.
		public string PlayItemDialog(int dialogId, int line)
		{
			DialogItem item = EnabledLines(dialogId)[line];
			if (item.exit)
			{
				playing = null;
			}
			return item.scenario;
		}

		// A dialog left without enabled lines ends, so the scene does not wait on it forever.
		public bool IsPlay()
		{
			if (null != playing && !playing.line.Exists(l => l.enabled))
			{
				playing = null;
			}
			return null != playing;
		}

		// Enables or disables the lines of a dialog from firstLine through lastLine in file order;
		// lastLine 0 means firstLine alone.
		public void ToggleDialogItem(int dialogId, int firstLine, int lastLine, bool enable)
		{
			bool inside = false;
			foreach (DialogItem l in Find(dialogId).line)
			{
				int id = Utils.GetHashPositive(l.text);
				inside |= id == firstLine;
				if (!inside)
				{
					continue;
				}
				l.enabled = enable;
				if (0 == lastLine || id == lastLine)
				{
					break;
				}
			}
		}

		// Three ints per line: dialog id, line id, 1 if enabled.
		public void Export(ref List<int> enableDialogs)
		{
			enableDialogs = new List<int>();
			foreach (DialogItems d in DialogItems)
			{
				foreach (DialogItem l in d.line)
				{
					enableDialogs.Add(Utils.GetHashPositive(d.name));
					enableDialogs.Add(Utils.GetHashPositive(l.text));
					enableDialogs.Add(l.enabled ? 1 : 0);
				}
			}
		}

		// Lines that are not in the list keep their state from the file.
		public void Import(List<int> enableDialogs)
		{
			for (int i = 0; i + 2 < enableDialogs.Count; i += 3)
			{
				DialogItems d = Find(enableDialogs[i]);
				DialogItem l = null == d ? null : d.line.Find(x => Utils.GetHashPositive(x.text) == enableDialogs[i + 1]);
				if (null != l)
				{
					l.enabled = 0 != enableDialogs[i + 2];
				}
			}
		}
	}
}
