// Stand-in for UnityEngine.GameObject: a named scene object holding components (a Transform first), active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds a name, a component list with the Transform first, and its own active flag. Every
	/// activation change goes through ChangeActivation, which compares each object's
	/// activeInHierarchy before and after and calls EngineLoop.Activate or Deactivate on the
	/// components of each object whose state flipped.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// An asset (a prefab from Resources or a bundle): never in the scene, gets no messages.
		internal bool m_IsAsset;
		internal int m_Layer;
		internal string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false, true)
		{
			EngineLoop.RegisterGameObject(this);
			EngineLoop.RegisterComponent(m_Transform);
			m_Transform.m_Awake = true;
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asset, bool withTransform)
		{
			this.name = name;
			m_IsAsset = asset;
			if (withTransform)
			{
				m_Transform = new Transform();
				m_Transform.m_GameObject = this;
				m_Components.Add(m_Transform);
			}
		}

		public Transform transform => m_Transform;

		public GameObject gameObject => this;

		public int layer
		{
			get { return m_Layer; }
			// This stub keeps any int, unlike Unity, which accepts only layers 0 to 31 and logs an
			// error for any other value.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// This stub keeps any string, unlike Unity, which throws when the tag is not defined
			// in the project's tag list.
			set { m_Tag = value; }
		}

		public bool activeSelf => m_ActiveSelf;

		// The engine's old name: reads activeInHierarchy, writes SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		// Active itself and under active parents, in the scene (assets are never active in the hierarchy).
		public bool activeInHierarchy => !m_IsAsset && ActiveChain;

		internal bool ActiveChain
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			ChangeActivation(() => m_ActiveSelf = value);
		}

		// The engine's old call: sets this object and every object below it.
		public void SetActiveRecursively(bool state)
		{
			var nodes = new List<GameObject>();
			CollectTree(nodes);
			ChangeActivation(() => { foreach (GameObject go in nodes) go.m_ActiveSelf = state; });
		}

		// Applies a change that may turn parts of this tree on or off, then sends Awake/OnEnable or OnDisable to them.
		internal void ChangeActivation(Action change)
		{
			var nodes = new List<GameObject>();
			CollectTree(nodes);
			var before = new bool[nodes.Count];
			for (int i = 0; i < nodes.Count; i++) before[i] = nodes[i].activeInHierarchy;
			change();
			if (m_IsAsset || m_Destroyed) return;
			for (int i = 0; i < nodes.Count; i++)
			{
				GameObject go = nodes[i];
				if (go.m_Destroyed || go.activeInHierarchy == before[i]) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					if (go.activeInHierarchy) EngineLoop.Activate(c);
					else EngineLoop.Deactivate(c);
				}
			}
		}

		// This object and all below it, parents before children.
		internal void CollectTree(List<GameObject> into)
		{
			into.Add(this);
			foreach (Transform child in m_Transform.m_Children) child.m_GameObject.CollectTree(into);
		}

		// Finds an active object by name; a name with '/' is a path (from a root object if it starts with '/').
		public static GameObject Find(string name)
		{
			if (name == null) throw new ArgumentNullException(nameof(name));
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in EngineLoop.s_GameObjects)
					if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool rooted = name.StartsWith("/");
			string path = name.TrimStart('/');
			int cut = path.IndexOf('/');
			string first = cut < 0 ? path : path.Substring(0, cut);
			string rest = cut < 0 ? null : path.Substring(cut + 1);
			foreach (GameObject go in EngineLoop.s_GameObjects)
			{
				if (go.m_Destroyed || go.name != first || (rooted && go.m_Transform.m_Parent != null)) continue;
				Transform t = rest == null ? go.m_Transform : go.m_Transform.Find(rest);
				if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (componentType == null) throw new ArgumentNullException(nameof(componentType));
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: " + componentType + " is not a component that can be added.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType.IsInstanceOfType(m_Transform)) return null;
				return ReplaceTransform(componentType);
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);

			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (!m_IsAsset)
			{
				EngineLoop.RegisterComponent(c);
				if (activeInHierarchy) EngineLoop.Activate(c);
			}
			return c;
		}

		// A RectTransform takes the place of the plain Transform, keeping parent, children and local values.
		Component ReplaceTransform(Type type)
		{
			Transform old = m_Transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.m_GameObject = this;
			t.m_Awake = old.m_Awake;
			t.m_LocalRotation = old.m_LocalRotation;
			t.m_LocalScale = old.m_LocalScale;
			t.m_Parent = old.m_Parent;
			t.m_Children = old.m_Children;
			foreach (Transform child in t.m_Children) child.m_Parent = t;
			if (t.m_Parent != null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
			t.localPosition = old.m_LocalPosition;
			m_Components[m_Components.IndexOf(old)] = t;
			m_Transform = t;
			old.m_Destroyed = true;
			old.m_Children = new List<Transform>();
			if (!m_IsAsset) EngineLoop.RegisterComponent(t);
			return t;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T found && !c.m_Destroyed) return found;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		// The type is looked up by name (simple or full) in all loaded assemblies.
		public Component GetComponent(string type)
		{
			Type t = EngineLoop.FindType(type);
			return t == null ? null : GetComponent(t);
		}

		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			foreach (Component c in m_Components)
				if (c is T t && !c.m_Destroyed) found.Add(t);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			CollectComponents(includeInactive, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			CollectComponents(includeInactive, found, false);
			return found.ToArray();
		}

		void CollectComponents<T>(bool includeInactive, List<T> into, bool firstOnly)
		{
			if (!includeInactive && !ActiveChain) return;
			foreach (Component c in m_Components)
			{
				if (c is T found && !c.m_Destroyed)
				{
					into.Add(found);
					if (firstOnly) return;
				}
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectComponents(includeInactive, into, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}
	}
}
