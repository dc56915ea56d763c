// Stand-in for the engine's player loop. EngineLoop is not an engine type: it is the driver that the host and the
// tests call to run frames (Step), send the application messages, and read what the game asked of the engine.
//
// One Step is one frame, in the engine's order:
//   input of the frame (InputFeed) -> Start (components not yet started) -> Update -> coroutines (yield null,
//   WaitForSeconds, nested IEnumerator / Coroutine / CustomYieldInstruction, done AsyncOperation) -> particle systems
//   play on -> LateUpdate ->
//   for each enabled Camera: OnPreRender then OnRenderObject on the MonoBehaviours of its GameObject ->
//   WaitForEndOfFrame coroutines -> destruction of what Destroy queued (OnDisable, OnDestroy) -> time advances.
// Awake and OnEnable are sent when a component is added to an active object, or when its object becomes active
// (an inactive object's Awake waits for that). Disabled behaviours and inactive objects get no Start/Update.
// Time is fixed: each frame lasts FrameDelta seconds (1/30 s by default, the game's own pace); time,
// unscaledTime and realtimeSinceStartup move only when a frame ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal enum WaitKind { NextFrame, Seconds, EndOfFrame, Child, Async }

		public const float DefaultFrameDelta = 1f / 30f;

		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		internal static readonly List<Component> s_Components = new List<Component>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<WeakReference<Object>> s_AllObjects = new List<WeakReference<Object>>();
		static int s_AllObjectsPruneAt = 4096;
		internal static bool s_Dirty;
		static readonly List<Exception> s_Errors = new List<Exception>();
		// Index of the frame that runs now (or runs next, between steps).
		static int s_Frame;
		static bool s_InEndOfFrame;

		static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<Type, bool> s_IsCamera = new Dictionary<Type, bool>();
		static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();
		static int s_TypesAssemblyCount;
		static readonly Type[] s_BoolSignature = { typeof(bool) };

		// Length of one frame in seconds (Time.deltaTime).
		public static float FrameDelta { get; set; } = DefaultFrameDelta;

		// Application.Quit was called.
		public static bool QuitRequested { get; internal set; }

		// Every exception thrown out of a message or a coroutine (each is also written by Debug.LogException).
		public static IReadOnlyList<Exception> Errors => s_Errors;

		// Folders standing for the game's Resources and StreamingAssets, and for Application.persistentDataPath.
		// Defaults: 001_Project3D/Resources and 001_Project3D/StreamingAssets of the repository (found by walking up
		// from the program's folder, then from the current folder), and the folder the environment variable PROJECT3D_DATA
		// names (a device of its own), else <system temp>/Project3D/persistent.
		public static string ResourcesPath { get; set; } = Path.Combine(RepositoryProjectDir(), "Resources");
		public static string StreamingAssetsPath { get; set; } = Path.Combine(RepositoryProjectDir(), "StreamingAssets");
		public static string PersistentDataPath { get; set; } =
			Environment.GetEnvironmentVariable("PROJECT3D_DATA") ?? Path.Combine(Path.GetTempPath(), "Project3D", "persistent");

		// The folder on this machine that holds the game's server's files (WWW), named by the environment variable
		// PROJECT3D_SERVER; null (no server: a closed network) when it is not set.
		public static string ServerPath { get; set; } = Environment.GetEnvironmentVariable("PROJECT3D_SERVER");

		// Live scene components (not destroyed), in the order they were added.
		public static IReadOnlyList<Component> AllComponents => s_Components.FindAll(c => !c.m_Destroyed);

		static string RepositoryProjectDir()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "001_Project3D");
					if (Directory.Exists(candidate)) return candidate;
				}
			}
			return AppContext.BaseDirectory;
		}

		// Destroys every scene object at once (OnDisable/OnDestroy as at a scene unload), stops all coroutines, and
		// clears time, input, loaded resources, the quit flag and recorded errors.
		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObject(go);
			foreach (Object o in s_DestroyQueue.ToArray()) o.m_Destroyed = true;
			s_DestroyQueue.Clear();
			foreach (Coroutine co in s_Coroutines) co.m_Done = true;
			s_Coroutines.Clear();
			s_GameObjects.Clear();
			s_Components.Clear();
			s_Dirty = false;
			// Objects made before the reset are no longer listed by Resources.FindObjectsOfTypeAll.
			lock (s_AllObjects) s_AllObjects.Clear();
			Resources.ClearCache();
			Input.ResetAll();
			Time.ResetAll();
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			FrameDelta = DefaultFrameDelta;
			s_Frame = 0;
			s_InEndOfFrame = false;
			QuitRequested = false;
			s_Errors.Clear();
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		// Runs one frame (see the order at the top of this file).
		public static void Step()
		{
			Input.BeginFrame();

			Component[] live = s_Components.ToArray();
			foreach (Component c in live)
			{
				if (c is MonoBehaviour mb && mb.m_LiveEnabled && !mb.m_Started && !mb.m_Destroyed)
				{
					mb.m_Started = true;
					Send(mb, "Start");
				}
			}

			live = s_Components.ToArray();
			foreach (Component c in live)
				if (c is MonoBehaviour mb && mb.m_LiveEnabled && mb.m_Started && !mb.m_Destroyed) Send(mb, "Update");

			ResumeCoroutines(false);

			foreach (Component c in s_Components.ToArray())
				if (c is ParticleSystem ps) ps.Advance(Time.deltaTime);

			live = s_Components.ToArray();
			foreach (Component c in live)
				if (c is MonoBehaviour mb && mb.m_LiveEnabled && mb.m_Started && !mb.m_Destroyed) Send(mb, "LateUpdate");

			foreach (Component c in s_Components.ToArray())
			{
				if (!(c is Behaviour cam) || !cam.m_LiveEnabled || cam.m_Destroyed || !IsCamera(c.GetType())) continue;
				Component[] onCamera = cam.m_GameObject.m_Components.ToArray();
				foreach (Component oc in onCamera)
					if (oc is MonoBehaviour mb && mb.m_LiveEnabled && !mb.m_Destroyed) Send(mb, "OnPreRender");
				foreach (Component oc in onCamera)
					if (oc is MonoBehaviour mb && mb.m_LiveEnabled && !mb.m_Destroyed) Send(mb, "OnRenderObject");
			}

			s_InEndOfFrame = true;
			ResumeCoroutines(true);
			s_InEndOfFrame = false;

			ProcessDestroyQueue();

			Time.Advance(FrameDelta);
			s_Frame++;
		}

		// OnApplicationFocus(bool) to every enabled behaviour of an active object.
		public static void SendApplicationFocus(bool hasFocus) => SendToAll("OnApplicationFocus", hasFocus);

		static void SendToAll(string message, bool value)
		{
			foreach (Component c in s_Components.ToArray())
				if (c is MonoBehaviour mb && mb.m_LiveEnabled && !mb.m_Destroyed) Send(mb, message, value);
		}

		// ---- registries ----

		internal static void RegisterObject(Object o)
		{
			lock (s_AllObjects)
			{
				s_AllObjects.Add(new WeakReference<Object>(o));
				if (s_AllObjects.Count >= s_AllObjectsPruneAt)
				{
					s_AllObjects.RemoveAll(w => !w.TryGetTarget(out Object x) || x.m_Destroyed);
					s_AllObjectsPruneAt = Math.Max(4096, s_AllObjects.Count * 2);
				}
			}
		}

		// Every object alive in memory (scene objects, assets, loaded resources), not destroyed.
		internal static List<T> LoadedObjects<T>() where T : Object
		{
			var found = new List<T>();
			lock (s_AllObjects)
			{
				foreach (var w in s_AllObjects)
					if (w.TryGetTarget(out Object o) && !o.m_Destroyed && o is T t) found.Add(t);
			}
			return found;
		}

		internal static void RegisterGameObject(GameObject go) => s_GameObjects.Add(go);

		internal static void RegisterComponent(Component c) => s_Components.Add(c);

		// ---- messages ----

		internal static void ReportException(Exception e)
		{
			s_Errors.Add(e);
			Debug.LogException(e);
		}

		internal static void Send(MonoBehaviour mb, string message) => Invoke(mb, message, null);

		internal static void Send(MonoBehaviour mb, string message, bool value) => Invoke(mb, message, new object[] { value });

		static void Invoke(MonoBehaviour mb, string message, object[] args)
		{
			MethodInfo m = FindMessage(mb.GetType(), message, args == null ? 0 : 1);
			if (m == null) return;
			object result;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e);
				return;
			}
			// A message written as an IEnumerator runs as a coroutine.
			if (result is IEnumerator routine && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine);
		}

		// The most derived method of that name, any visibility, with no parameter or one bool parameter.
		static MethodInfo FindMessage(Type type, string message, int arity)
		{
			var key = (type, message, arity);
			if (s_Messages.TryGetValue(key, out MethodInfo found)) return found;
			Type[] signature = arity == 0 ? Type.EmptyTypes : s_BoolSignature;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, signature, null);
				if (found != null) break;
			}
			s_Messages[key] = found;
			return found;
		}

		static bool IsCamera(Type type)
		{
			if (s_IsCamera.TryGetValue(type, out bool yes)) return yes;
			for (Type t = type; t != null && !yes; t = t.BaseType) yes = t.Name == "Camera" && t.Namespace == "UnityEngine";
			s_IsCamera[type] = yes;
			return yes;
		}

		// A type by simple or full name from any loaded assembly (components first).
		internal static Type FindType(string name)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (assemblies.Length != s_TypesAssemblyCount)
			{
				s_TypesByName.Clear();
				s_TypesAssemblyCount = assemblies.Length;
			}
			if (s_TypesByName.TryGetValue(name, out Type found)) return found;
			Type other = null;
			foreach (Assembly a in assemblies)
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || (t.Name != name && t.FullName != name)) continue;
					if (typeof(Component).IsAssignableFrom(t)) { found = t; break; }
					if (other == null) other = t;
				}
				if (found != null) break;
			}
			found = found ?? other;
			s_TypesByName[name] = found;
			return found;
		}

		// ---- life cycle ----

		// The component's object is (now) active in the scene: Awake once, then OnEnable if enabled.
		internal static void Activate(Component c)
		{
			if (c.m_Destroyed || c.m_GameObject == null || !c.m_GameObject.activeInHierarchy) return;
			if (!c.m_Awake)
			{
				c.m_Awake = true;
				if (c is MonoBehaviour awaking) Send(awaking, "Awake");
			}
			if (c is Behaviour b && b.m_Enabled && !b.m_LiveEnabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
			{
				b.m_LiveEnabled = true;
				if (b is MonoBehaviour mb) Send(mb, "OnEnable");
			}
		}

		// The component's object goes inactive (or the component goes away): OnDisable, and its coroutines stop.
		internal static void Deactivate(Component c)
		{
			if (c is Behaviour b && b.m_LiveEnabled)
			{
				b.m_LiveEnabled = false;
				if (b is MonoBehaviour mb) Send(mb, "OnDisable");
			}
			if (c is MonoBehaviour owner) StopCoroutines(owner, null);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_Destroyed || !b.m_Awake || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
			if (b.m_Enabled)
			{
				if (b.m_LiveEnabled) return;
				b.m_LiveEnabled = true;
				if (b is MonoBehaviour mb) Send(mb, "OnEnable");
			}
			else if (b.m_LiveEnabled)
			{
				b.m_LiveEnabled = false;
				if (b is MonoBehaviour mb) Send(mb, "OnDisable");
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object o)
		{
			if (o.m_DestroyQueued) return;
			o.m_DestroyQueued = true;
			s_DestroyQueue.Add(o);
		}

		static void ProcessDestroyQueue()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] batch = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			if (s_Dirty)
			{
				s_GameObjects.RemoveAll(g => g.m_Destroyed);
				s_Components.RemoveAll(c => c.m_Destroyed);
				s_Dirty = false;
			}
			s_Coroutines.RemoveAll(co => co.m_Done);
		}

		static void DestroyNow(Object o)
		{
			if (o.m_Destroyed) return;
			switch (o)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform t:
					t.m_DestroyQueued = false;
					Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					break;
				case Component c:
					Deactivate(c);
					if (c.m_Awake && c is MonoBehaviour mb) Send(mb, "OnDestroy");
					c.m_Destroyed = true;
					c.m_GameObject?.m_Components.Remove(c);
					s_Dirty = true;
					break;
				default:
					o.m_Destroyed = true;
					break;
			}
		}

		static void DestroyGameObject(GameObject root)
		{
			var nodes = new List<GameObject>();
			root.CollectTree(nodes);
			foreach (GameObject go in nodes)
				foreach (Component c in go.m_Components.ToArray()) Deactivate(c);
			foreach (GameObject go in nodes)
				foreach (Component c in go.m_Components.ToArray())
					if (c.m_Awake && !c.m_Destroyed && c is MonoBehaviour mb) Send(mb, "OnDestroy");
			root.m_Transform.SetParentInternal(null);
			foreach (GameObject go in nodes)
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			s_Dirty = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine(owner, routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
				if (!co.m_Done && co.m_Owner == owner && (routine == null || co.m_Routine == routine)) Finish(co, false);
		}

		// Runs the routine to its next yield and decides what it waits for.
		static void Advance(Coroutine co)
		{
			if (co.m_Done) return;
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				ReportException(e);
				more = false;
			}
			if (co.m_Done) return;
			if (!more)
			{
				Finish(co, true);
				return;
			}
			object y = co.m_Routine.Current;
			co.m_Child = null;
			co.m_Async = null;
			co.m_Wait = WaitKind.NextFrame;
			co.m_ReadyFrame = s_Frame + 1;
			switch (y)
			{
				case WaitForSeconds w:
					co.m_Wait = WaitKind.Seconds;
					co.m_ResumeAt = Time.s_Time + w.m_Seconds;
					break;
				case WaitForEndOfFrame _:
					co.m_Wait = WaitKind.EndOfFrame;
					co.m_ReadyFrame = s_InEndOfFrame ? s_Frame + 1 : s_Frame;
					break;
				case Coroutine other:
					if (!other.m_Done) WaitFor(co, other);
					break;
				case AsyncOperation op:
					co.m_Wait = WaitKind.Async;
					co.m_Async = op;
					break;
				case IEnumerator nested:
					// Runs as a coroutine of its own at once; this one goes on when it ends.
					var child = new Coroutine(co.m_Owner, nested);
					s_Coroutines.Add(child);
					Advance(child);
					if (!child.m_Done) WaitFor(co, child);
					break;
			}
		}

		static void WaitFor(Coroutine co, Coroutine child)
		{
			co.m_Wait = WaitKind.Child;
			co.m_Child = child;
			(child.m_Waiters ?? (child.m_Waiters = new List<Coroutine>())).Add(co);
		}

		// A routine that ran to its end lets those waiting on it go on at once; a stopped one, next frame.
		static void Finish(Coroutine co, bool ranToEnd)
		{
			co.m_Done = true;
			List<Coroutine> waiters = co.m_Waiters;
			co.m_Waiters = null;
			if (waiters == null) return;
			foreach (Coroutine w in waiters)
			{
				if (w.m_Done || w.m_Child != co) continue;
				w.m_Child = null;
				w.m_Wait = WaitKind.NextFrame;
				w.m_ReadyFrame = s_Frame + 1;
				if (ranToEnd && !w.m_Owner.m_Destroyed && w.m_Owner.m_GameObject.activeInHierarchy) Advance(w);
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || (co.m_Wait == WaitKind.EndOfFrame) != endOfFrame || co.m_ReadyFrame > s_Frame) continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy)
				{
					Finish(co, false);
					continue;
				}
				switch (co.m_Wait)
				{
					case WaitKind.Child:
						continue;
					case WaitKind.Seconds:
						if (Time.s_Time + 1e-6 < co.m_ResumeAt) continue;
						break;
					case WaitKind.Async:
						if (!co.m_Async.isDone) continue;
						break;
				}
				Advance(co);
			}
		}
	}
}
