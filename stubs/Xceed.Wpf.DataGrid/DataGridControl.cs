// Stands in for the Xceed DataGrid for WPF grid control, handed on to WPF's own DataGrid: declared or
// created columns, DataRow rows, selection, cell edits with the cells' EditBeginning and EditEnding,
// the insertion row of the view's fixed headers, committing edits, and column-width user settings.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Settings;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridControl : System.Windows.Controls.DataGrid
    {
        private static readonly DataGridLengthConverter WidthConverter = new DataGridLengthConverter();

        private InsertionRow insertionRow;

        public DataGridControl()
        {
            // The columns are the declared or created ones; lines are added only through an insertion
            // row and removed only where the XAML lets the user delete rows.
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            Columns.CollectionChanged += Columns_CollectionChanged;
        }

        public event EventHandler ItemsSourceChangeCompleted;

        public new ObservableCollection<ColumnBase> Columns { get; } = new ObservableCollection<ColumnBase>();

        public bool AutoCreateColumns { get; set; } = true;

        public TableView View { get; set; }

        public new ColumnBase CurrentColumn
        {
            get { return (ColumnBase)base.CurrentColumn; }
            set { base.CurrentColumn = value; }
        }

        public bool IsBeingEdited
        {
            get
            {
                var view = (IEditableCollectionView)Items;
                return view.IsAddingNew || view.IsEditingItem;
            }
        }

        /// <summary>
        /// Commits the cell and the item being edited; a value the grid or the item rejects comes out as
        /// a DataGridException.
        /// </summary>
        public void EndEdit()
        {
            bool committed;
            try
            {
                committed = CommitEdit(DataGridEditingUnit.Row, true);
            }
            catch (Exception ex) when (!(ex is InvalidOperationException))
            {
                throw new DataGridException(ex.Message, ex);
            }
            if (!committed)
                throw new DataGridException("The value being edited is not accepted.", null);
        }

        public void SaveUserSettings(SettingsRepository settingsRepository, UserSettings settings)
        {
            if ((settings & UserSettings.ColumnWidths) == 0)
                return;
            foreach (var column in Columns)
                settingsRepository.Columns.Add(new ColumnSettings { FieldName = column.FieldName, Width = WidthConverter.ConvertToInvariantString(column.Width) });
        }

        public void LoadUserSettings(SettingsRepository settingsRepository, UserSettings settings)
        {
            if ((settings & UserSettings.ColumnWidths) == 0)
                return;
            foreach (var saved in settingsRepository.Columns)
            {
                var column = Columns.FirstOrDefault(c => c.FieldName == saved.FieldName);
                if (column != null)
                    column.Width = (DataGridLength)WidthConverter.ConvertFromInvariantString(saved.Width);
            }
        }

        protected override DependencyObject GetContainerForItemOverride() => new DataRow();

        /// <summary>
        /// An insertion row among the view's fixed headers gives the grid its new-item row (at the end);
        /// the insertion row itself is not shown, it gets the new item's EditEnding and EditEnded.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            insertionRow = View?.FixedHeaders.Select(header => header.LoadContent()).OfType<InsertionRow>().FirstOrDefault();
            CanUserAddRows = insertionRow != null;
            CreateColumns();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Before the XAML has set AutoCreateColumns and the declared columns, OnInitialized creates them.
            if (IsInitialized)
                CreateColumns();
            ItemsSourceChangeCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A cell that takes the keyboard outside an edit hands it to its DataCell, the focused cell the
        /// callers look for.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus is DataGridCell cell && !cell.IsEditing && cell.Content is DataCell dataCell)
                dataCell.Focus();
        }

        /// <summary>
        /// Typing on a cell begins its edit with the typed text.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (!e.Handled && e.Text.Length > 0 && !char.IsControl(e.Text[0]))
                e.Handled = BeginEdit(e);
        }

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            base.OnBeginningEdit(e);
            if (!e.Cancel && e.Column.GetCellContent(e.Row) is Cell cell)
                e.Cancel = CancelRoutedEventArgs.Raise(cell, Cell.EditBeginningEvent);
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (e.Cancel || e.EditAction != DataGridEditAction.Commit || !(e.EditingElement is Cell cell))
                return;
            cell.TakeEditorValue();
            e.Cancel = CancelRoutedEventArgs.Raise(cell, Cell.EditEndingEvent);
        }

        /// <summary>
        /// The new item's commit raises the insertion row's EditEnding with the item as its DataContext,
        /// and its EditEnded once the grid has committed the item.
        /// </summary>
        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            var view = (IEditableCollectionView)Items;
            if (insertionRow == null || e.Cancel || e.EditAction != DataGridEditAction.Commit
                || !view.IsAddingNew || view.CurrentAddItem != e.Row.Item)
                return;
            insertionRow.DataContext = e.Row.Item;
            e.Cancel = CancelRoutedEventArgs.Raise(insertionRow, Row.EditEndingEvent);
            if (!e.Cancel)
                Dispatcher.BeginInvoke(new Action(() => insertionRow.RaiseEvent(new RoutedEventArgs(Row.EditEndedEvent, insertionRow))));
        }

        /// <summary>
        /// Like the real grid, a grid without declared columns gets one per item property, read-only
        /// where the property is.
        /// </summary>
        private void CreateColumns()
        {
            var properties = ((IItemProperties)Items).ItemProperties;
            if (AutoCreateColumns && Columns.Count == 0 && properties != null)
                foreach (var property in properties)
                    Columns.Add(new Column
                    {
                        FieldName = property.Name,
                        Title = property.Name,
                        ReadOnly = (property.Descriptor as PropertyDescriptor)?.IsReadOnly ?? (property.Descriptor as PropertyInfo)?.CanWrite == false
                    });
        }

        /// <summary>
        /// Columns are only added (by the XAML or CreateColumns); WPF's grid shows each one.
        /// </summary>
        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ColumnBase column in e.NewItems)
                base.Columns.Add(column);
        }
    }

    public class TableView
    {
        public ObservableCollection<DataTemplate> FixedHeaders { get; } = new ObservableCollection<DataTemplate>();
    }

    public class DataGridException : Exception
    {
        public DataGridException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
