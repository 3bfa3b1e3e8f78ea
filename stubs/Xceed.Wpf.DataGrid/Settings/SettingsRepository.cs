// Stands in for the Xceed DataGrid for WPF user-settings store: the saved column widths, XML-serializable.
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Settings
{
    [Flags]
    public enum UserSettings
    {
        ColumnWidths = 1,
        All = ColumnWidths
    }

    public class SettingsRepository
    {
        public List<ColumnSettings> Columns { get; set; } = new List<ColumnSettings>();
    }

    public class ColumnSettings
    {
        public string FieldName { get; set; }
        public string Width { get; set; }
    }
}
