// Stand-in for UnityEngine.Input (keys, virtual buttons and axes, mouse, touches). It answers only what the host
// or a test injects through InputFeed (keys and touches: no device gives buttons, axes or a mouse); injected events take effect at the start of the next EngineLoop.Step.
// Positions are in screen pixels with the origin at the bottom left, as in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		A = 97,
		B = 98,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		R = 114,
		T = 116,
		U = 117,
		V = 118,
		X = 120,
		Y = 121,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		Menu = 319
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		// Movement since the previous frame.
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Input
	{
		enum Kind { KeyPress, KeyRelease, TouchDown, TouchUp }

		struct Event
		{
			public Kind kind;
			public KeyCode key;
			public int index;
			public Vector2 position;

			// Events that change a state (press/release, touch down/up) apply one per thing per frame.
			public string Transition
			{
				get
				{
					switch (kind)
					{
						case Kind.KeyPress: case Kind.KeyRelease: return "k" + (int)key;
						case Kind.TouchDown: case Kind.TouchUp: return "t" + index;
						default: return null;
					}
				}
			}
		}

		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly List<Event> s_Pending = new List<Event>();

		public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_KeysUp.Contains(key);

		// No device gives virtual buttons, axes or a mouse: they read as idle.
		public static bool GetButton(string buttonName) => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static bool GetButtonUp(string buttonName) => false;
		public static float GetAxisRaw(string axisName) => 0f;

		public static Vector3 mousePosition => Vector3.zero;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;

		public static int touchCount => s_Touches.Count;
		public static Touch GetTouch(int index) => s_Touches[index];

		static void Post(Kind kind, KeyCode key = KeyCode.None, int index = 0, Vector2 position = default(Vector2))
		{
			s_Pending.Add(new Event { kind = kind, key = key, index = index, position = position });
		}

		internal static void PostKey(KeyCode key, bool press) => Post(press ? Kind.KeyPress : Kind.KeyRelease, key: key);
		internal static void PostTouchDown(int fingerId, Vector2 position) => Post(Kind.TouchDown, index: fingerId, position: position);
		internal static void PostTouchUp(int fingerId) => Post(Kind.TouchUp, index: fingerId);

		// Applies the injected events in order. A second change of the same key or finger waits for the next
		// frame (with everything after it), so a press and a release given together give a Down frame, then an Up frame.
		internal static void BeginFrame()
		{
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_Touches.Count; i++)
			{
				Touch t = s_Touches[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				s_Touches[i] = t;
			}

			var changed = new HashSet<string>();
			int applied = 0;
			for (; applied < s_Pending.Count; applied++)
			{
				Event e = s_Pending[applied];
				string id = e.Transition;
				if (id != null && !changed.Add(id)) break;
				Apply(e);
			}
			s_Pending.RemoveRange(0, applied);
		}

		static void Apply(Event e)
		{
			switch (e.kind)
			{
				case Kind.KeyPress:
					if (s_Keys.Add(e.key)) s_KeysDown.Add(e.key);
					break;
				case Kind.KeyRelease:
					if (s_Keys.Remove(e.key)) s_KeysUp.Add(e.key);
					break;
				case Kind.TouchDown:
					if (FindTouch(e.index) >= 0) MoveTouch(e.index, e.position);
					else s_Touches.Add(new Touch { fingerId = e.index, position = e.position, deltaPosition = Vector2.zero, phase = TouchPhase.Began });
					break;
				case Kind.TouchUp:
					int i = FindTouch(e.index);
					if (i >= 0)
					{
						Touch t = s_Touches[i];
						t.phase = TouchPhase.Ended;
						s_Touches[i] = t;
					}
					break;
			}
		}

		static int FindTouch(int fingerId) => s_Touches.FindIndex(t => t.fingerId == fingerId && t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);

		static void MoveTouch(int fingerId, Vector2 position)
		{
			int i = FindTouch(fingerId);
			if (i < 0) return;
			Touch t = s_Touches[i];
			t.deltaPosition = t.deltaPosition + (position - t.position);
			t.position = position;
			if (t.phase == TouchPhase.Stationary) t.phase = TouchPhase.Moved;
			s_Touches[i] = t;
		}

		internal static void ResetAll()
		{
			s_Pending.Clear();
			s_Keys.Clear();
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			s_Touches.Clear();
		}
	}

	// Not an engine type: the host's and the tests' way to give the game input. Each call is queued and takes effect
	// at the start of the next EngineLoop.Step; Down/Up edges last that one frame.
	public static class InputFeed
	{
		public static void PressKey(KeyCode key) => Input.PostKey(key, true);
		public static void ReleaseKey(KeyCode key) => Input.PostKey(key, false);

		// Touches: Began on the frame of TouchDown, Moved/Stationary while held, Ended on the frame of TouchUp.
		public static void TouchDown(int fingerId, Vector2 position) => Input.PostTouchDown(fingerId, position);
		public static void TouchUp(int fingerId) => Input.PostTouchUp(fingerId);
	}
}
