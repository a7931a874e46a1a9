/*
 * An ObservableCollection that adds many items while raising a single Reset notification instead
 * of one Add event per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace FenleRen.Models
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> collection) => InsertRange(Count, collection);

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            // Throws if called during a CollectionChanged notification that more than one handler
            // receives, as the base Add does.
            CheckReentrancy();
            foreach (var item in collection)
            {
                // Writes to the inner Items list, which raises no events, and index++ keeps the
                // input order: inserting [a, b] at 1 into [x, y] gives [x, a, b, y].
                Items.Insert(index++, item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Count, Item[] and Reset are raised even when the input is empty.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
