// Stand-in for UniRx's AddTo(GameObject/Component): ties a subscription to an object's life through a small trigger
// component whose OnDestroy disposes it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public static class DisposableExtensions
	{
		/// <summary>Disposes at once when the object is null or already destroyed.</summary>
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if(gameObject == null) {
				disposable.Dispose();
				return disposable;
			}
			var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
			if(trigger == null) {
				trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
			}
			trigger.AddDisposableOnDestroy(disposable);
			return disposable;
		}

		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			if(component == null) {
				disposable.Dispose();
				return disposable;
			}
			return AddTo(disposable, component.gameObject);
		}
	}

	/// <summary>Disposes what was added to it when its object is destroyed.</summary>
	public sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		bool destroyed;
		List<IDisposable> disposables;

		internal void AddDisposableOnDestroy(IDisposable disposable)
		{
			if(destroyed) {
				disposable.Dispose();
				return;
			}
			if(disposables == null) { disposables = new List<IDisposable>(); }
			disposables.Add(disposable);
		}

		void OnDestroy()
		{
			if(destroyed) { return; }
			destroyed = true;
			if(disposables == null) { return; }
			var list = disposables;
			disposables = null;
			foreach(var d in list) { d.Dispose(); }
		}
	}
}
