// Stand-in for UniRx's ReactiveCollection<T>: a Collection<T> that tells its subscribers of each added item.
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;

namespace UniRx
{
	public struct CollectionAddEvent<T>
	{
		public int Index { get; }
		public T Value { get; }

		public CollectionAddEvent(int index, T value)
		{
			Index = index;
			Value = value;
		}

		public override string ToString() { return string.Format("Index:{0} Value:{1}", Index, Value); }
	}

	/// <summary>
	/// Only inserts are reported in this stub; UniRx's collection also reports removes, moves,
	/// replaces, resets and count changes.
	/// </summary>
	[Serializable]
	public class ReactiveCollection<T> : Collection<T>
	{
		[NonSerialized]
		System.Reactive.Subjects.Subject<CollectionAddEvent<T>> collectionAdd;

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if(collectionAdd != null) { collectionAdd.OnNext(new CollectionAddEvent<T>(index, item)); }
		}

		public IObservable<CollectionAddEvent<T>> ObserveAdd()
		{
			if(collectionAdd == null) { collectionAdd = new System.Reactive.Subjects.Subject<CollectionAddEvent<T>>(); }
			return collectionAdd.AsObservable();
		}
	}
}
