// Stand-in for the device's local-notification plug-in: keeps each notification it is asked to show (title, text),
// in order; nothing is shown on this machine.
using System.Collections.Generic;

public static class LocalNotification
{
	/// <summary>The notifications asked for so far, oldest first.</summary>
	public static readonly List<KeyValuePair<string, string>> Shown = new List<KeyValuePair<string, string>>();

	/// <summary>Shows a notification with this title and text.</summary>
	public static void Show(string title, string text)
	{
		Shown.Add(new KeyValuePair<string, string>(title, text));
	}
}
