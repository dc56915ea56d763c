// Stand-in for UnityEngine.Object: the base of every engine object (name, "destroyed counts as null", Destroy at frame end, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		// Set once the object has really been destroyed (end of the frame that asked for it).
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;

		public Object()
		{
			EngineLoop.RegisterObject(this);
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() => m_Name;
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		internal Object ShallowCopy() => (Object)MemberwiseClone();

		// A destroyed object compares equal to null, as in the engine.
		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static implicit operator bool(Object exists) => !IsNull(exists);

		public override bool Equals(object other)
		{
			if (other is Object o) return this == o;
			return other == null && m_Destroyed;
		}

		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		public override string ToString() => name + " (" + GetType().FullName + ")";

		// Destruction happens at the end of the current frame (EngineLoop.Step).
		public static void Destroy(Object obj)
		{
			if (IsNull(obj)) return;
			EngineLoop.QueueDestroy(obj);
		}

		public static Object Instantiate(Object original) => ObjectCloner.Clone(original, null, false, null, null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => ObjectCloner.Clone(original, null, false, position, rotation);

		public static T Instantiate<T>(T original) where T : Object => (T)ObjectCloner.Clone(original, null, false, null, null);

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)ObjectCloner.Clone(original, parent, false, null, null);
	}

	// Copies objects the way Instantiate does: a GameObject with its whole tree and components, or a single asset.
	// Fields of the stand-in's own types are copied member by member (their state is what the engine serializes);
	// fields of the game's scripts follow the engine's serialization rule (public or [SerializeField], of a
	// serializable type); the rest keep the values the script's constructor gives. Arrays, lists and serializable
	// classes are copied deep; references to objects inside the copied tree point to their copies.
#pragma warning disable SYSLIB0050 // the [Serializable]/[NonSerialized] flags are read as the engine's serializer reads them
	internal static class ObjectCloner
	{
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly Assembly s_CoreLib = typeof(object).Assembly;
		static readonly HashSet<Type> s_EngineBases = new HashSet<Type> {
			typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
			typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject) };
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, bool> s_PlainValue = new Dictionary<Type, bool>();

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				Object copy = NewInstance(original);
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(srcRoot, map, pairs);
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			root.name = srcRoot.name + "(Clone)";

			Transform src = srcRoot.transform, dst = root.transform;
			if (parent != null)
			{
				dst.SetParentInternal(parent);
				if (worldPositionStays)
				{
					dst.position = src.position;
					dst.rotation = src.rotation;
				}
			}
			else if (!srcRoot.m_IsAsset && src.parent != null)
			{
				// A copy of a child object lands at the root where the original stands.
				dst.localPosition = src.position;
				dst.m_LocalRotation = src.rotation;
			}
			if (position.HasValue) dst.position = position.Value;
			if (rotation.HasValue) dst.rotation = rotation.Value;

			// The copy lives in the scene: register it, then wake what is active.
			var nodes = new List<GameObject>();
			root.CollectTree(nodes);
			foreach (var go in nodes)
			{
				EngineLoop.RegisterGameObject(go);
				foreach (var c in go.m_Components) EngineLoop.RegisterComponent(c);
			}
			foreach (var go in nodes)
				if (go.activeInHierarchy)
					foreach (var c in go.m_Components.ToArray()) EngineLoop.Activate(c);

			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, false, false);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Layer = src.m_Layer;
			go.m_Tag = src.m_Tag;
			map[src] = go;
			foreach (var c in src.m_Components)
			{
				var copy = (Component)NewInstance(c);
				map[c] = copy;
				copy.ResetEngineState(go);
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				go.m_Components.Add(copy);
				if (copy is Transform t)
				{
					t.m_Parent = null;
					t.m_Children = new List<Transform>();
					go.m_Transform = t;
				}
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in src.m_Transform.m_Children)
			{
				var cg = CopyTree(child.gameObject, map, pairs);
				cg.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cg.m_Transform);
			}
			return go;
		}

		// The game's scripts are built with their constructor (fields that the engine does not serialize keep their
		// initial values); the stand-in's own types are copied member by member.
		static Object NewInstance(Object src)
		{
			Type t = src.GetType();
			Object copy = null;
			if (t.Assembly != s_Engine)
			{
				try { copy = (Object)Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { copy = null; }
			}
			if (copy == null)
			{
				copy = src.ShallowCopy();
				EngineLoop.RegisterObject(copy);
			}
			copy.m_Destroyed = false;
			copy.m_DestroyQueued = false;
			return copy;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && !s_EngineBases.Contains(t); t = t.BaseType)
			{
				bool script = t.Assembly != s_Engine;
				foreach (var f in t.GetFields(k_Fields))
				{
					if (f.IsLiteral) continue;
					if (script && (f.IsInitOnly || !IsSerialized(f))) continue;
					f.SetValue(dst, CloneValue(f.GetValue(src), map));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if ((f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t) || t.Assembly == s_Engine) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == s_CoreLib) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is MemberInfo) return v;
			if (t.IsValueType)
			{
				if (IsPlainValue(t)) return v;
				// v is a fresh box of the field's value: copy its inner references in place.
				CopyAllFields(v, v, map);
				return v;
			}
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				Type et = t.GetElementType();
				if (a.Rank != 1 || IsPlainValue(et))
				{
					var flat = (Array)a.Clone();
					map[v] = flat;
					return flat;
				}
				var na = Array.CreateInstance(et, a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null)
			{
				Type def = t.GetGenericTypeDefinition();
				if (def == typeof(List<>))
				{
					var src = (IList)v;
					var nl = (IList)Activator.CreateInstance(t);
					map[v] = nl;
					foreach (var e in src) nl.Add(CloneValue(e, map));
					return nl;
				}
				if (def == typeof(Dictionary<,>))
				{
					var src = (IDictionary)v;
					var nd = (IDictionary)Activator.CreateInstance(t);
					map[v] = nd;
					foreach (DictionaryEntry e in src) nd[e.Key] = CloneValue(e.Value, map);
					return nd;
				}
			}
			if (t.Assembly != s_CoreLib && (t.Assembly == s_Engine || (t.Attributes & TypeAttributes.Serializable) != 0))
			{
				object copy = s_MemberwiseClone.Invoke(v, null);
				map[v] = copy;
				CopyAllFields(v, copy, map);
				return copy;
			}
			return v;
		}

		static void CopyAllFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (var f in t.GetFields(k_Fields))
					if (!f.IsLiteral && !IsPlainValue(f.FieldType))
						f.SetValue(dst, CloneValue(f.GetValue(src), map));
		}

		// A value type with no references inside (Vector3, Color, int ...) is copied by assignment alone.
		static bool IsPlainValue(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t.IsPointer) return true;
			if (!t.IsValueType) return false;
			lock (s_PlainValue)
			{
				if (s_PlainValue.TryGetValue(t, out bool plain)) return plain;
				s_PlainValue[t] = true;  // guards against recursion through nested structs
				plain = true;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!IsPlainValue(f.FieldType)) { plain = false; break; }
				s_PlainValue[t] = plain;
				return plain;
			}
		}
	}
#pragma warning restore SYSLIB0050
}
