// Stands in for the Xceed DataGrid for WPF CSV exporter: writes the grid's columns and items to a file.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.Wpf.DataGrid.Export
{
    public class CsvExporter
    {
        private readonly DataGridControl dataGridControl;

        public CsvExporter(DataGridControl dataGridControl)
        {
            this.dataGridControl = dataGridControl;
        }

        public FormatSettings FormatSettings { get; } = new FormatSettings();

        public void Export(string fileName)
        {
            var columns = dataGridControl.Columns.ToList();
            var separator = FormatSettings.Separator.ToString();
            var text = new StringBuilder();
            text.AppendLine(string.Join(separator, columns.Select(c => Quote(Convert.ToString(c.Title ?? c.FieldName)))));
            foreach (var item in dataGridControl.Items)
                text.AppendLine(string.Join(separator, columns.Select(c => Quote(Convert.ToString(TypeDescriptor.GetProperties(item)[c.FieldName]?.GetValue(item))))));
            File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
        }

        private string Quote(string value) =>
            value.IndexOfAny(new[] { FormatSettings.Separator, '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    public class FormatSettings
    {
        public char Separator { get; set; } = ',';
    }
}
