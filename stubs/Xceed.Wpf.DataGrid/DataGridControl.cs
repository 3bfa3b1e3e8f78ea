// Stands in for the Xceed DataGrid for WPF grid control: items, columns, selection, editing through
// the items' editable view, and column-width user settings.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Settings;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridControl : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(DataGridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public event EventHandler ItemsSourceChangeCompleted;

        public ObservableCollection<ColumnBase> Columns { get; } = new ObservableCollection<ColumnBase>();

        public bool AutoCreateColumns { get; set; } = true;

        public SelectionMode SelectionMode { get; set; }

        public TableView View { get; set; }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int SelectedIndex
        {
            get { return SelectedItem == null ? -1 : Items.IndexOf(SelectedItem); }
            set { SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null; }
        }

        public object CurrentItem { get; set; }

        public ColumnBase CurrentColumn { get; set; }

        public bool IsBeingEdited
        {
            get
            {
                var view = (IEditableCollectionView)Items;
                return view.IsAddingNew || view.IsEditingItem;
            }
        }

        /// <summary>
        /// Commits the item being added or edited; a value the item rejects comes out as a DataGridException.
        /// </summary>
        public void EndEdit()
        {
            var view = (IEditableCollectionView)Items;
            try
            {
                if (view.IsAddingNew)
                    view.CommitNew();
                if (view.IsEditingItem)
                    view.CommitEdit();
            }
            catch (Exception ex) when (!(ex is InvalidOperationException))
            {
                throw new DataGridException(ex.Message, ex);
            }
        }

        public void SaveUserSettings(SettingsRepository settingsRepository, UserSettings settings)
        {
            if ((settings & UserSettings.ColumnWidths) == 0)
                return;
            foreach (var column in Columns)
                settingsRepository.Columns.Add(new ColumnSettings { FieldName = column.FieldName, Width = column.Width.ToString() });
        }

        public void LoadUserSettings(SettingsRepository settingsRepository, UserSettings settings)
        {
            if ((settings & UserSettings.ColumnWidths) == 0)
                return;
            foreach (var saved in settingsRepository.Columns)
            {
                var column = Columns.FirstOrDefault(c => c.FieldName == saved.FieldName);
                if (column != null)
                    column.Width = ColumnWidth.Parse(saved.Width);
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Like the real grid, a grid without declared columns gets one per item property.
            var properties = ((IItemProperties)Items).ItemProperties;
            if (AutoCreateColumns && Columns.Count == 0 && properties != null)
                foreach (var property in properties)
                    Columns.Add(new Column { FieldName = property.Name, Title = property.Name });
            ItemsSourceChangeCompleted?.Invoke(this, EventArgs.Empty);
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
