/*
 * On-screen keyboard that edits the TextConsole text and passes it to Main.scenario.Load. Each
 * key's GameObject name is the text it types, upper-cased while caps lock is on. Special names are
 * handled in the switch.
 */
using UnityEngine;
using System.Collections.Generic;

public class Console : UIControl
{
	private bool capsLock;

	public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
	{
		string textButton = reciever.gameObject.name;
		if (capsLock)
			textButton = textButton.ToUpper();

		string textConsole = GetControl<UITextButton>("TextConsole").text;
		switch (reciever.gameObject.name)
		{
			case "Enter":
				textButton = "\n";
				break;

			case "Execute":
				// A successful load closes the console; a failed one replaces the whole text with
				// Error.
				if (!Main.scenario.Load(textConsole))
				{
					textConsole = "Error";
					textButton = string.Empty;
				}
				else
				{
					Show(false);
					return true;
				}

				break;

			case "CapsText":
				capsLock = !capsLock;

				if (capsLock)
					GetControl<UISpeedButton>("Caps").PlayAnimation(Utils.GetHashPositive("on"));
				else
					GetControl<UISpeedButton>("Caps").PlayAnimation(Utils.GetHashPositive("off"));
				
				return true;

			case "BackSpace":
				if (textConsole.Length == 0)
					return true;

				// Drops the last character; empty text is left as it is.
				textConsole = textConsole.Remove(textConsole.Length - 1);
				textButton = string.Empty;
				break;

			case "Close":
				Show(false);
				return true;

			case "Space":
				textButton = " ";
				break;

			case "Console":
				// Block click on background
				return true;
		}

		// Every path that reaches this line writes the edited text followed by the key's text.
		GetControl<UITextButton>("TextConsole").SetTextHard(textConsole + textButton);
		return true;
	}
}
