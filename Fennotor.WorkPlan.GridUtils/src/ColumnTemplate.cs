/*
 * Holds one set of column settings that Apply copies onto a column, replacing its title, widths,
 * cell content template and cell editor with these values, nulls included.
 */
using System.Windows;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.GridUtils
{
    internal class ColumnTemplate
    {
        public DataTemplate CellContentTemplate { get; set; }
        public CellEditor CellEditor { get; set; }
        public ColumnWidth MinWidth { get; set; }
        public ColumnWidth Width { get; set; }
        public string Title { get; set; }

        public void Apply(ColumnBase column)
        {
            column.Title = Title;
            // MinWidth is a ColumnWidth here but a double on the column, so it goes through
            // ColumnWidth's explicit conversion.
            column.MinWidth = (double)MinWidth;
            column.Width = Width;
            column.CellContentTemplate = CellContentTemplate;
            column.CellEditor = CellEditor;
        }
    }
}
