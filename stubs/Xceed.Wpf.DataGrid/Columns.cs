// Stands in for the Xceed DataGrid for WPF columns, column widths, cell editors and cell validation rules.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    public abstract class ColumnBase : DependencyObject
    {
        public string FieldName { get; set; }
        public object Title { get; set; }
        public ColumnWidth Width { get; set; }
        public double MinWidth { get; set; }
        public bool ReadOnly { get; set; }
        public DataTemplate CellContentTemplate { get; set; }
        public CellEditor CellEditor { get; set; }
        public CellEditorSelector CellEditorSelector { get; set; }
        public Collection<CellValidationRule> CellValidationRules { get; } = new Collection<CellValidationRule>();
    }

    public class Column : ColumnBase
    {
    }

    public enum ColumnWidthUnitType
    {
        Pixel,
        Star
    }

    /// <summary>
    /// A width in pixels ("80") or a share of the free space ("*", "2*").
    /// </summary>
    [TypeConverter(typeof(ColumnWidthConverter))]
    public struct ColumnWidth
    {
        public ColumnWidth(double value, ColumnWidthUnitType unitType = ColumnWidthUnitType.Pixel)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }
        public ColumnWidthUnitType UnitType { get; }

        public static implicit operator ColumnWidth(double value) => new ColumnWidth(value);

        public static explicit operator double(ColumnWidth width) => width.Value;

        public static ColumnWidth Parse(string text)
        {
            text = text.Trim();
            if (!text.EndsWith("*"))
                return new ColumnWidth(double.Parse(text, CultureInfo.InvariantCulture));
            var share = text.TrimEnd('*');
            return new ColumnWidth(share.Length == 0 ? 1 : double.Parse(share, CultureInfo.InvariantCulture), ColumnWidthUnitType.Star);
        }

        public override string ToString()
        {
            var value = Value.ToString(CultureInfo.InvariantCulture);
            return UnitType == ColumnWidthUnitType.Star ? value + "*" : value;
        }
    }

    public class ColumnWidthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string text ? ColumnWidth.Parse(text) : base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// The template a cell shows while it is edited; its control is bound to the cell's content.
    /// </summary>
    public class CellEditor
    {
        public static readonly CellEditor TextBoxEditor = Create(typeof(TextBox), TextBox.TextProperty);
        public static readonly CellEditor CheckBoxEditor = Create(typeof(CheckBox), ToggleButton.IsCheckedProperty);

        public DataTemplate EditTemplate { get; set; }

        private static CellEditor Create(Type editorType, DependencyProperty valueProperty)
        {
            var editor = new FrameworkElementFactory(editorType);
            editor.SetBinding(valueProperty, new Binding("Content")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Cell), 1),
                Mode = BindingMode.TwoWay
            });
            return new CellEditor { EditTemplate = new DataTemplate { VisualTree = editor } };
        }
    }

    public abstract class CellEditorSelector
    {
        public abstract CellEditor SelectCellEditor(ColumnBase column, object item);
    }

    public abstract class CellValidationRule
    {
        public abstract ValidationResult Validate(object value, CultureInfo culture);
    }
}
