// Stand-in for the engine's yield instructions (YieldInstruction, WaitForSeconds, WaitForEndOfFrame, Coroutine,
// CustomYieldInstruction, AsyncOperation): what a coroutine may yield; EngineLoop decides when it resumes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Resumes once the engine's clock has moved on by the given seconds.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	// Resumes at the end of the frame, after the cameras have rendered.
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running coroutine; yielding it waits until it has finished.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal bool m_Done;
		internal EngineLoop.WaitKind m_Wait;
		internal int m_ReadyFrame;
		internal double m_ResumeAt;
		internal Coroutine m_Child;
		internal AsyncOperation m_Async;
		internal List<Coroutine> m_Waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}
	}

	// Keeps the coroutine waiting while keepWaiting is true (polled once a frame).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	// An asynchronous engine operation; the stand-in's operations complete at once.
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone = true;
		public bool isDone => m_IsDone;
	}
}
