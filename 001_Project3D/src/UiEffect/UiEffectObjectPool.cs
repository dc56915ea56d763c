namespace UiEffect
{
	using System.Collections.Generic;
	using UnityEngine.Events;

	/// <summary>
	/// Keeps released objects for reuse. Get hands out a kept one (or a new one when none is kept) and runs
	/// onGet on it; Release runs onRelease and keeps the object.
	/// </summary>
	public class UiEffectObjectPool<T> where T : new()
	{
		private readonly Stack<T> m_Stack = new Stack<T>();
		private readonly UnityAction<T> m_ActionOnGet;
		private readonly UnityAction<T> m_ActionOnRelease;

		public UiEffectObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease)
		{
			m_ActionOnGet = actionOnGet;
			m_ActionOnRelease = actionOnRelease;
		}

		public T Get()
		{
			T element = m_Stack.Count > 0 ? m_Stack.Pop() : new T();
			if (m_ActionOnGet != null)
			{
				m_ActionOnGet(element);
			}
			return element;
		}

		public void Release(T element)
		{
			if (m_ActionOnRelease != null)
			{
				m_ActionOnRelease(element);
			}
			m_Stack.Push(element);
		}
	}
}
