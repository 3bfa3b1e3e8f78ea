// Stands in for the Xceed DataGrid for WPF collection view source and its new-item and refresh events.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridCollectionViewSource : CollectionViewSource
    {
        public event EventHandler<DataGridItemEventArgs> InitializingNewItem;

        public event EventHandler DistinctValuesRefreshNeeded;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property != ViewProperty)
                return;
            if (e.OldValue is INotifyCollectionChanged oldView)
                oldView.CollectionChanged -= View_CollectionChanged;
            if (e.NewValue is INotifyCollectionChanged newView)
                newView.CollectionChanged += View_CollectionChanged;
            DistinctValuesRefreshNeeded?.Invoke(this, EventArgs.Empty);
        }

        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // An item added by the view's AddNew is handed out for initializing.
            if (e.Action == NotifyCollectionChangedAction.Add && sender is IEditableCollectionView view
                && view.IsAddingNew && e.NewItems[0] == view.CurrentAddItem)
                InitializingNewItem?.Invoke(this, new DataGridItemEventArgs(view.CurrentAddItem));
            DistinctValuesRefreshNeeded?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DataGridItemEventArgs : EventArgs
    {
        public DataGridItemEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
