// Stand-in for UniRx's ReactiveProperty<T> and BoolReactiveProperty: a value that pushes each change, and the
// current value to every new subscriber (held by a System.Reactive BehaviorSubject).
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
	[Serializable]
	public class ReactiveProperty<T> : IObservable<T>
	{
		readonly BehaviorSubject<T> subject;

		public ReactiveProperty() : this(default(T)) { }
		public ReactiveProperty(T initialValue) { subject = new BehaviorSubject<T>(initialValue); }

		/// <summary>Setting a value equal to the current one pushes nothing.</summary>
		public T Value
		{
			get { return subject.Value; }
			set
			{
				if(EqualityComparer<T>.Default.Equals(subject.Value, value)) { return; }
				subject.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer) { return subject.Subscribe(observer); }
	}

	[Serializable]
	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty() { }
		public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
	}

	public static class ReactivePropertyExtensions
	{
		/// <summary>Leaves out the current value that a subscription is first given; only later changes pass.</summary>
		public static IObservable<T> SkipLatestValueOnSubscribe<T>(this ReactiveProperty<T> source)
		{
			return System.Reactive.Linq.Observable.Skip(source, 1);
		}
	}
}
