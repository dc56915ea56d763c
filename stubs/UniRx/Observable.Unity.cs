// Stand-in for UniRx's engine-bound parts: frame-based observables (NextFrame, FromCoroutine), ToYieldInstruction and
// CancellationToken, run as coroutines of a hidden MonoBehaviour on the engine's frame loop.
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using UnityEngine;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
	/// <summary>Tells a running coroutine that its subscription was disposed.</summary>
	public struct CancellationToken
	{
		readonly CancellationFlag flag;

		internal CancellationToken(CancellationFlag flag) { this.flag = flag; }

		public bool IsCancellationRequested { get { return flag != null && flag.IsSet; } }
	}

	internal sealed class CancellationFlag : IDisposable
	{
		public bool IsSet;
		public void Dispose() { IsSet = true; }
	}

	public static partial class Observable
	{
		/// <summary>Pushes one Unit on the next frame, then completes.</summary>
		public static IObservable<Unit> NextFrame()
		{
			return FromCoroutine<Unit>(NextFrameCore);
		}

		static IEnumerator NextFrameCore(IObserver<Unit> observer, CancellationToken cancel)
		{
			yield return null;
			if(cancel.IsCancellationRequested) { yield break; }
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		/// <summary>
		/// Each subscription starts the coroutine (it runs to its first yield at once); when it ends the stream pushes
		/// one Unit and completes. Disposing the subscription stops it at its next step.
		/// </summary>
		public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine)
		{
			return FromCoroutine<Unit>((observer, cancel) => WrapEnumerator(coroutine(cancel), observer, cancel));
		}

		static IEnumerator WrapEnumerator(IEnumerator enumerator, IObserver<Unit> observer, CancellationToken cancel)
		{
			while(!cancel.IsCancellationRequested) {
				bool hasNext;
				try {
					hasNext = enumerator.MoveNext();
				} catch(Exception ex) {
					observer.OnError(ex);
					yield break;
				}
				if(!hasNext) {
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
					yield break;
				}
				yield return enumerator.Current;
			}
			var disposable = enumerator as IDisposable;
			if(disposable != null) { disposable.Dispose(); }
		}

		internal static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
		{
			return RxObservable.Create<T>(observer => {
				var flag = new CancellationFlag();
				MainThreadDispatcher.StartRoutine(coroutine(observer, new CancellationToken(flag)));
				return flag;
			});
		}

		/// <summary>Subscribes at once; a coroutine that yields the result waits until the stream ends (an error is thrown there).</summary>
		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
		{
			return new ObservableYieldInstruction<T>(source);
		}
	}

	/// <summary>Keeps a coroutine waiting (one frame per step) until the observed stream completes or fails.</summary>
	public sealed class ObservableYieldInstruction<T> : IEnumerator, IDisposable
	{
		readonly IDisposable subscription;
		bool done;
		Exception error;

		internal ObservableYieldInstruction(IObservable<T> source)
		{
			subscription = global::System.ObservableExtensions.Subscribe(source, _ => { }, ex => { error = ex; done = true; }, () => { done = true; });
		}

		public bool MoveNext()
		{
			if(!done) { return true; }
			if(error != null) { ExceptionDispatchInfo.Capture(error).Throw(); }
			return false;
		}

		object IEnumerator.Current { get { return null; } }

		void IEnumerator.Reset() { throw new NotSupportedException(); }

		public void Dispose() { subscription.Dispose(); }
	}

	/// <summary>The hidden object whose coroutines carry the frame-based streams; made on first use.</summary>
	public sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;

		internal static void StartRoutine(IEnumerator routine)
		{
			if(instance == null) {
				instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
			}
			instance.StartCoroutine(routine);
		}

		void OnDestroy()
		{
			if(instance == this) { instance = null; }
		}
	}
}
