/*
 * Keeps a read-only list of transformed values that follows an observable source collection
 * position by position. The constructor transforms the existing items, then a handler turns each
 * source change (add, move, remove, replace, reset) into the matching edit on an internal
 * observable list, whose own change events are re-raised as this object's events. Source items
 * that raise property-change notifications are transformed again when one of their properties
 * changes. A dictionary holds the newest result for each distinct item, so results can be disposed
 * once they are replaced or no copy of their item is left, and Dispose only detaches the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Fennotor.Utils.Collections
{
    public class MappingCollection<T, TOut> : IReadOnlyList<TOut>, INotifyCollectionChanged, IDisposable
    {
        private readonly ObservableCollection<T> sourceCollection;
        private readonly Func<T, TOut> transform;
        private readonly ObservableCollection<TOut> resultCollection;
        /// <summary>
        /// One entry per distinct item under the default equality comparer, so duplicate items in
        /// the source share a single entry that holds the latest result.
        /// </summary>
        private readonly Dictionary<T, TOut> mappedItems;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => resultCollection.Count;
        public TOut this[int index] => resultCollection[index];

        public MappingCollection(ObservableCollection<T> sourceCollection, Func<T, TOut> transform)
        {
            this.sourceCollection = sourceCollection;
            this.transform = transform;

            this.resultCollection = new ObservableCollection<TOut>();
            this.mappedItems = new Dictionary<T, TOut>();

            // Results are appended in source order, so index i here matches index i in the source.
            foreach (var sourceItem in sourceCollection)
            {
                WatchItem(sourceItem);
                var transformedItem = TransformItem(sourceItem);
                this.resultCollection.Add(transformedItem);
            }

            // The handlers are attached after the initial fill, so those initial Adds raise no
            // CollectionChanged for this object.
            this.sourceCollection.CollectionChanged += SourceCollection_CollectionChanged;
            this.resultCollection.CollectionChanged += ResultCollection_CollectionChanged;
        }

        private void ResultCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The arguments are passed on unchanged with this object as sender, which works
            // because the internal list's indices match this list's.
            CollectionChanged?.Invoke(this, e);
        }

        private void InotifyPropertyChangedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (T)sender;
            var index = sourceCollection.IndexOf(item);

            // Assigning through the indexer raises a Replace on the internal list, which is
            // forwarded to subscribers.
            resultCollection[index] = TransformItem(item);
        }

        /// <summary>
        /// Any earlier result for this item that is IDisposable is disposed before being replaced,
        /// so callers must not keep using it; while the item is in the source more than once, the
        /// earlier result is still shown for another copy and is kept.
        /// </summary>
        private TOut TransformItem(T item)
        {
            // The new result is made before the old one can be disposed, so the transform may
            // still read the old result.
            var transformedItem = transform(item);

            // Example: if an item is in the source twice, the count is 2 and the old result stays
            // alive because the other position still shows it.
            if (mappedItems.TryGetValue(item, out var discardItem) && discardItem is IDisposable disposable && sourceCollection.Count(i => Equals(i, item)) < 2)
            {
                disposable.Dispose();
            }

            mappedItems[item] = transformedItem;

            return transformedItem;
        }

        /// <summary>
        /// An item is watched once, however many times it is in the source.
        /// </summary>
        private void WatchItem(T item)
        {
            if (item is INotifyPropertyChanged inotify)
            {
                // Removing first keeps a repeat subscription from being added, so a second
                // WatchItem call for the same item is harmless.
                inotify.PropertyChanged -= InotifyPropertyChangedItem_PropertyChanged;
                inotify.PropertyChanged += InotifyPropertyChangedItem_PropertyChanged;
            }
        }

        private void UnwatchItem(T item)
        {
            if (item is INotifyPropertyChanged inotify)
            {
                inotify.PropertyChanged -= InotifyPropertyChangedItem_PropertyChanged;
            }
        }

        /// <summary>
        /// Once no copy of the item is left in the source, it is unwatched and its result is
        /// dropped and disposed.
        /// </summary>
        private void ForgetItem(T item)
        {
            // Callers run this after the source has already changed, so Contains reports whether
            // any copy of the item is left.
            if (sourceCollection.Contains(item) || !mappedItems.TryGetValue(item, out var result))
                return;

            UnwatchItem(item);
            mappedItems.Remove(item);
            (result as IDisposable)?.Dispose();
        }

        private void SourceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // ObservableCollection gives -1 here when it does not know the position,
                        // and that case falls back to appending.
                        var insertIndex = e.NewStartingIndex;

                        foreach (T newItem in e.NewItems)
                        {
                            WatchItem(newItem);

                            if (insertIndex < 0 || insertIndex > this.resultCollection.Count)
                            {
                                this.resultCollection.Add(TransformItem(newItem));
                            }
                            else
                            {
                                // The post-increment keeps a batch in order: two items added at
                                // index 3 go to 3 and then 4.
                                this.resultCollection.Insert(insertIndex++, TransformItem(newItem));
                            }
                        }

                        return;
                    }
                case NotifyCollectionChangedAction.Move:
                    {
                        // A move changes no item, so results are moved rather than transformed
                        // again.
                        this.resultCollection.Move(e.OldStartingIndex, e.NewStartingIndex);

                        return;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        // The result leaves the list and subscribers get the Remove before
                        // ForgetItem may dispose it.
                        this.resultCollection.RemoveAt(e.OldStartingIndex);
                        ForgetItem((T)e.OldItems[0]);

                        return;
                    }
                case NotifyCollectionChangedAction.Replace:
                    {
                        var oldItem = (T)e.OldItems[0];
                        var newItem = (T)e.NewItems[0];

                        WatchItem(newItem);

                        // The new item is watched and transformed before the old one is forgotten;
                        // if both are the same item, ForgetItem finds it still in the source and
                        // keeps it.
                        this.resultCollection[e.OldStartingIndex] = TransformItem(newItem);
                        ForgetItem(oldItem);

                        return;
                    }
                // Items are unwatched and all results dropped and disposed.
                case NotifyCollectionChangedAction.Reset:
                    {
                        foreach (T item in mappedItems.Keys.ToList())
                        {
                            UnwatchItem(item);
                            (mappedItems[item] as IDisposable)?.Dispose();
                        }

                        // ObservableCollection raises Reset when it is cleared, so nothing is read
                        // back from the source here.
                        this.resultCollection.Clear();
                        this.mappedItems.Clear();
                        break;
                    }
            }
        }

        /// <summary>
        /// Detaches the collection and item handlers; transformed results are left in place.
        /// </summary>
        public void Dispose()
        {
            sourceCollection.CollectionChanged -= SourceCollection_CollectionChanged;
            resultCollection.CollectionChanged -= ResultCollection_CollectionChanged;
            // Each distinct item is a single key, so it is unwatched once even if it appeared
            // several times.
            foreach (T item in mappedItems.Keys)
                UnwatchItem(item);
        }

        /// <summary>
        /// Enumerates the live internal list, so changing the source during enumeration invalidates
        /// the enumerator.
        /// </summary>
        public IEnumerator<TOut> GetEnumerator() => this.resultCollection.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => this.resultCollection.GetEnumerator();
    }
}
