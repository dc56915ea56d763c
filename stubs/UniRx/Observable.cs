// Stand-in for UniRx's Observable operators and Subscribe overloads: thin forwards to System.Reactive, so that
// `using UniRx;` alone makes them visible to the game's code.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static partial class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return RxObservable.Create(subscribe);
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return RxObservable.Where(source, predicate);
		}

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return RxObservable.Select(source, selector);
		}

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
		{
			return RxObservable.Skip(source, count);
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			return RxObservable.Take(source, count);
		}

		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
		{
			return RxObservable.DistinctUntilChanged(source);
		}

		/// <summary>One subscription to the source, shared while anyone listens (publish and ref-count).</summary>
		public static IObservable<T> Share<T>(this IObservable<T> source)
		{
			return RxObservable.RefCount(RxObservable.Publish(source));
		}

		/// <summary>Pushes the items one after another on the subscribing thread, then completes.</summary>
		public static IObservable<T> ToObservable<T>(this IEnumerable<T> source)
		{
			return RxObservable.ToObservable(source, CurrentThreadScheduler.Instance);
		}
	}

	public static class ObservableExtensions
	{
		/// <summary>An error that reaches a subscription without an error handler is thrown.</summary>
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return global::System.ObservableExtensions.Subscribe(source, onNext);
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
		{
			return global::System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
		}
	}
}
