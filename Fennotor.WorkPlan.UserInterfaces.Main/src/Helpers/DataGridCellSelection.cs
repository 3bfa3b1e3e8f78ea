/*
 * Remembers a data grid's selected row index and current column, and puts them back once the
 * grid's next items source change completes, so it has to be created before the items are
 * replaced.
 */
using System;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Helpers
{
    public class DataGridCellSelection
    {
        private DataGridControl dataGrid;
        private int selectedIndex;
        private ColumnBase currentColumn;

        public DataGridCellSelection(DataGridControl dataGrid)
        {
            this.dataGrid = dataGrid;
            Save();
        }

        private void Save()
        {
            selectedIndex = dataGrid.SelectedIndex;
            currentColumn = dataGrid.CurrentColumn;
            dataGrid.ItemsSourceChangeCompleted += dataGrid_ItemsSourceChangeCompleted;
        }

        private void Restore()
        {
            // The row is restored by position, not by item: a saved index of 3 selects whatever is
            // fourth in the new items. The index is set first so that SelectedItem can supply the
            // current item.
            dataGrid.SelectedIndex = selectedIndex;
            dataGrid.CurrentItem = dataGrid.SelectedItem;
            dataGrid.CurrentColumn = currentColumn;
        }

        private void dataGrid_ItemsSourceChangeCompleted(object sender, EventArgs e)
        {
            dataGrid.ItemsSourceChangeCompleted -= dataGrid_ItemsSourceChangeCompleted;
            Restore();
        }
    }
}
