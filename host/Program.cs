// Starts the game as the engine does and runs it for the given number of frames.
// Usage: dotnet run --project host -- FRAMES [tap@F:X,Y] [key@F:NAME] [back@F] ...
//   tap@F:X,Y  touch the screen at (X, Y) (pixels, origin bottom-left, 960x640) on frame F, release on F+1
//   key@F:NAME[:N] press key NAME (a KeyCode name or number) on frame F, release on F+1 (F+N: held N frames)
//   back@F     press the back button (Escape) on frame F, release on F+1
//   type@F:TEXT type TEXT into the name field on screen on frame F and close the keyboard
//   ui@F:NAME  tap the part NAME (NAME#k: the k-th of that name) of the uGUI screen open on frame F
// Prints the frame, the game phase, the lines of text and the images on screen (and the loading gauge while it shows;
// in a battle its phase, the HP of each battler, party then enemies, and the damage numbers with their places; while effects play, their names and the game's
// camera; on the field the player's place) whenever they change, the sounds a frame starts, and stops when the game quits.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
		var input = new Dictionary<int, List<Action>>();
		void At(int f, Action a) { if (!input.TryGetValue(f, out var l)) input[f] = l = new List<Action>(); l.Add(a); }
		foreach (string word in args.Skip(1))
		{
			string[] kv = word.Split('@');
			string[] fa = kv[1].Split(':');
			int f = int.Parse(fa[0]);
			switch (kv[0])
			{
				case "tap":
					string[] xy = fa[1].Split(',');
					var p = new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
					At(f, () => InputFeed.TouchDown(0, p));
					At(f + 1, () => InputFeed.TouchUp(0));
					break;
				case "key":
					var k = int.TryParse(fa[1], out int n) ? (KeyCode)n : (KeyCode)Enum.Parse(typeof(KeyCode), fa[1]);
					At(f, () => InputFeed.PressKey(k));
					At(f + (fa.Length > 2 ? int.Parse(fa[2]) : 1), () => InputFeed.ReleaseKey(k));
					break;
				case "type":
					string text = fa[1];
					At(f, () => Host.TypeName(text));
					break;
				case "ui":
					string part = fa[1];
					At(f, () => Host.TapUi(part));
					break;
				case "back":
					At(f, () => InputFeed.PressKey((KeyCode)27));
					At(f + 1, () => InputFeed.ReleaseKey((KeyCode)27));
					break;
				default:
					Console.Error.WriteLine("unknown input word: " + word);
					return 2;
			}
		}
		Host.BuildScene();
		string last = null;
		for (int f = 1; f <= frames; f++)
		{
			if (input.TryGetValue(f, out var acts)) foreach (Action a in acts) a();
			EngineLoop.Step();
			string screen = $"phase {Host.Phase} | texts: {string.Join(" / ", Host.Texts())} | images: {string.Join(", ", Host.Images())}{Host.Ui()}"
				+ (Host.Gauge >= 0 ? $" | gauge {Host.Gauge}%" : "") + Host.Battle() + Host.Effects() + Host.Player();
			string sounds = string.Join(", ", Host.Sounds());
			if (screen != last || sounds != "") Console.WriteLine($"frame {f}: {screen}" + (sounds != "" ? $" | sounds: {sounds}" : ""));
			last = screen;
			if (EngineLoop.QuitRequested) { Console.WriteLine($"frame {f}: the game quit (Application.Quit)"); break; }
		}
		foreach (Exception e in EngineLoop.Errors) Console.Error.WriteLine(e);
		return EngineLoop.Errors.Count == 0 ? 0 : 1;
	}
}
