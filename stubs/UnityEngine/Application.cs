// Stand-in for UnityEngine.Application, Screen and SystemInfo: a desktop player (LinuxPlayer, neither Android nor
// iOS) with a fixed 960x640 screen (the game's own layout size); Quit is recorded on EngineLoop, OpenURL opens nothing.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public sealed class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		// A folder under the system temp (EngineLoop.PersistentDataPath), created on first use.
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineLoop.PersistentDataPath);
				return EngineLoop.PersistentDataPath;
			}
		}

		public static string streamingAssetsPath => EngineLoop.StreamingAssetsPath;

		// The player stops after this frame; here the host sees EngineLoop.QuitRequested.
		public static void Quit() => EngineLoop.QuitRequested = true;

		// Nothing is opened.
		public static void OpenURL(string url) { }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		public static int width => 960;
		public static int height => 640;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SystemInfo
	{
		public static string operatingSystem => RuntimeInformation.OSDescription;
		// No graphics device: the name the engine reports when it runs without one.
		public static string graphicsDeviceName => "Null Device";
	}
}
