// Stand-in for UniRx's Subject<T>: forwards to System.Reactive's Subject<T>.
using System;

namespace UniRx
{
	public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
	{
		readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

		public void OnNext(T value) { inner.OnNext(value); }
		public void OnError(Exception error) { inner.OnError(error); }
		public void OnCompleted() { inner.OnCompleted(); }
		public IDisposable Subscribe(IObserver<T> observer) { return inner.Subscribe(observer); }
		public void Dispose() { inner.Dispose(); }
	}
}
