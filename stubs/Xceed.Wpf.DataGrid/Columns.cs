// Stands in for the Xceed DataGrid for WPF columns, column widths, cell editors and cell validation rules;
// a column is a column of WPF's own DataGrid whose cells show and edit the item's FieldName in a DataCell.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid
{
    public abstract class ColumnBase : DataGridColumn
    {
        private string fieldName;

        /// <summary>
        /// The item property the cells show and edit; the column sorts on it.
        /// </summary>
        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
                SortMemberPath = value;
            }
        }

        public object Title
        {
            get { return Header; }
            set { Header = value; }
        }

        public bool ReadOnly
        {
            get { return IsReadOnly; }
            set { IsReadOnly = value; }
        }

        public DataTemplate CellContentTemplate { get; set; }
        public CellEditor CellEditor { get; set; }
        public CellEditorSelector CellEditorSelector { get; set; }
        public Collection<CellValidationRule> CellValidationRules { get; } = new Collection<CellValidationRule>();

        /// <summary>
        /// A yes/no field without a content template shows a check box; clicks on it go to the grid's cell.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var isCheckBox = CellContentTemplate == null && IsBoolean(dataItem);
            var dataCell = CreateCell(BindingMode.OneWay, isCheckBox ? CellEditor.CheckBoxEditor.EditTemplate : CellContentTemplate);
            dataCell.IsHitTestVisible = !isCheckBox;
            return dataCell;
        }

        /// <summary>
        /// The editor is the selector's for the item, else the column's, else a check box for a yes/no
        /// field or a text box.
        /// </summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var editor = CellEditorSelector?.SelectCellEditor(this, dataItem) ?? CellEditor
                ?? (IsBoolean(dataItem) ? CellEditor.CheckBoxEditor : CellEditor.TextBoxEditor);
            return CreateCell(BindingMode.TwoWay, editor.EditTemplate);
        }

        /// <summary>
        /// The editor takes the keyboard: a text box starts with the typed text, or with its text selected.
        /// </summary>
        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            editingElement.UpdateLayout();
            var editor = FirstFocusable(editingElement);
            editor?.Focus();
            if (editor is TextBox box)
            {
                if (editingEventArgs is TextCompositionEventArgs typed)
                {
                    box.Text = typed.Text;
                    box.CaretIndex = box.Text.Length;
                }
                else
                    box.SelectAll();
            }
            return null;
        }

        /// <summary>
        /// Stores the cell's content in the item; a value that a cell validation rule or the item's
        /// property rejects keeps the cell in edit.
        /// </summary>
        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            var cell = (Cell)editingElement;
            var culture = cell.Language.GetSpecificCulture();
            if (CellValidationRules.Any(rule => !rule.Validate(cell.Content, culture).IsValid))
                return false;
            var binding = BindingOperations.GetBindingExpression(cell, ContentControl.ContentProperty);
            binding.UpdateSource();
            return !binding.HasError;
        }

        /// <summary>
        /// An edited cell keeps its content from the item until the edit is committed.
        /// </summary>
        private DataCell CreateCell(BindingMode mode, DataTemplate template)
        {
            var cell = new DataCell { FieldName = FieldName, ContentTemplate = template };
            cell.SetBinding(ContentControl.ContentProperty, new Binding(FieldName)
            {
                Mode = mode,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                ValidatesOnExceptions = true
            });
            return cell;
        }

        private bool IsBoolean(object item) =>
            TypeDescriptor.GetProperties(item).Find(FieldName, false)?.PropertyType == typeof(bool);

        private static UIElement FirstFocusable(DependencyObject element)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child is UIElement candidate && candidate.Focusable ? candidate : FirstFocusable(child);
                if (found != null)
                    return found;
            }
            return null;
        }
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
    /// A width in pixels ("80") or a share of the free space ("*", "2*"); the grid's column takes it as
    /// its width.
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

        public static explicit operator double(ColumnWidth width) => width.Value;

        public static implicit operator DataGridLength(ColumnWidth width) =>
            new DataGridLength(width.Value, width.UnitType == ColumnWidthUnitType.Star ? DataGridLengthUnitType.Star : DataGridLengthUnitType.Pixel);

        public static ColumnWidth Parse(string text)
        {
            text = text.Trim();
            if (!text.EndsWith("*"))
                return new ColumnWidth(double.Parse(text, CultureInfo.InvariantCulture));
            var share = text.TrimEnd('*');
            return new ColumnWidth(share.Length == 0 ? 1 : double.Parse(share, CultureInfo.InvariantCulture), ColumnWidthUnitType.Star);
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
