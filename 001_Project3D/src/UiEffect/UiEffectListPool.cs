/*
 * Keeps one static pool of List<T> per element type T; Get draws a list from it and Release
 * returns one, with Clear passed as the pool's second callback.
 */
namespace UiEffect
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Events;

	public static class UiEffectListPool<T>
	{
		private static readonly UiEffectObjectPool<List<T>> s_ListPool = new UiEffectObjectPool<List<T>>(null, l => l.Clear());

		public static List<T> Get()
		{
			return s_ListPool.Get();
		}


		public static void Release(List<T> toRelease)
		{
			s_ListPool.Release(toRelease);
		}
	}
}
