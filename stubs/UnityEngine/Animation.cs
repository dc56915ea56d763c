// Stand-in for the engine's animation types (Animator, AnimatorStateInfo, RuntimeAnimatorController, StateMachineBehaviour, legacy Animation/AnimationState/AnimationClip, AnimationCurve): animators keep parameters and the time a state was last played at; nothing moves by itself.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9,
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2,
	}

	public class RuntimeAnimatorController : Object
	{
		// Placeholder controller (as handed out for missing assets): no clips.
		public RuntimeAnimatorController()
		{
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public struct AnimatorStateInfo
	{
		internal float m_NormalizedTime;
		internal float m_Length;

		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
	}

	// Parameters by name hash, of the type first set; each layer holds the time its state was last played at (no clip
	// data: its length is 0).
	public class Animator : Behaviour
	{
		struct Param
		{
			public AnimatorControllerParameterType type;
			public float value;
		}

		class LayerState
		{
			public float normalizedTime;
		}

		readonly Dictionary<int, Param> m_Params = new Dictionary<int, Param>();
		readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();

		public float speed = 1f;
		public AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate;
		public RuntimeAnimatorController runtimeAnimatorController;

		// CRC-32 of the UTF-8 name.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		void Set(int id, AnimatorControllerParameterType type, float value)
		{
			Param p;
			if (m_Params.TryGetValue(id, out p) && p.type != type)
			{
				Debug.LogWarning("Animator parameter " + id + " is a " + p.type + ", not a " + type);
				return;
			}
			m_Params[id] = new Param { type = type, value = value };
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }

		// A trigger stays set (no transition here consumes it).
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 1f); }

		LayerState Layer(int layer)
		{
			if (layer < 0) layer = 0;
			LayerState s;
			if (!m_Layers.TryGetValue(layer, out s))
			{
				s = new LayerState();
				m_Layers[layer] = s;
			}
			return s;
		}

		// Layer -1 is the first layer; the state played only restarts the layer's time (no clip data).
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			LayerState s = Layer(layer);
			s.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		// stateNameHash 0 is the current state; the time is in seconds (0 while no clip gives a length).
		public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
		{
			Layer(layer).normalizedTime = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState s = Layer(layerIndex);
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_NormalizedTime = s.normalizedTime;
			info.m_Length = 0f;
			return info;
		}
	}

	public class AnimationClip : Object
	{
		// Placeholder clip (as handed out for missing assets): no keys.
		public AnimationClip()
		{
		}

		public float length { get; internal set; }
	}

	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			speed = 1f;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public float time;
		public float speed;
		public bool enabled;
		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	// Legacy animation: one state per clip (named as the clip); Play enables a state, Stop disables it.
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		AnimationClip m_Clip;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && !m_States.ContainsKey(value.name)) m_States[value.name] = new AnimationState(value, value.name);
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				return m_States.TryGetValue(name, out s) ? s : null;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States.Values) { s.enabled = false; s.time = 0f; }
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) { s.enabled = false; s.time = 0f; }
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// Keys joined by cubic Hermite segments; clamped before the first and after the last key.
	[Serializable]
	public class AnimationCurve
	{
		// Serialized, so a curve can be read from an asset file (a ScriptableObject's JSON).
		[SerializeField]
		Keyframe[] m_Keys;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			m_Keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
			Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			Keyframe last = m_Keys[m_Keys.Length - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
		}
	}
}
