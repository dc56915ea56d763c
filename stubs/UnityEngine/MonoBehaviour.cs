// Stand-in for UnityEngine.MonoBehaviour: the base of game scripts. Messages (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy, OnPreRender, OnRenderObject, OnApplicationPause, OnApplicationFocus) are found by reflection,
// private ones too, and sent by EngineLoop; coroutines run in EngineLoop.Step.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Start has been called.
		internal bool m_Started;

		internal override void ResetEngineState(GameObject owner)
		{
			base.ResetEngineState(owner);
			m_Started = false;
		}

		// The routine runs at once up to its first yield; the rest follows in EngineLoop.Step.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine);
		}

		// Starts the method of that name (any visibility, no parameters, returning IEnumerator) as a coroutine.
		public Coroutine StartCoroutine(string methodName)
		{
			for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
				{
					IEnumerator routine;
					try { routine = (IEnumerator)m.Invoke(this, null); }
					catch (TargetInvocationException e) { EngineLoop.ReportException(e.InnerException ?? e); return null; }
					return StartCoroutine(routine);
				}
			}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutines(this, routine);
	}
}
