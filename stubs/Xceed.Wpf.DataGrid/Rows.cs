// Stands in for the Xceed DataGrid for WPF rows and cells with their cancelable edit events: rows are
// WPF's own DataGrid rows, and a cell is what a column shows in one, its Content the item's value.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Xceed.Wpf.DataGrid
{
    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);

    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }

        /// <summary>
        /// Raises the event on the element and tells whether a handler canceled it.
        /// </summary>
        internal static bool Raise(UIElement element, RoutedEvent routedEvent)
        {
            var args = new CancelRoutedEventArgs(routedEvent, element);
            element.RaiseEvent(args);
            return args.Cancel;
        }
    }

    public class Row : DataGridRow
    {
        public static readonly RoutedEvent EditEndingEvent = EventManager.RegisterRoutedEvent(
            "EditEnding", RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Row));

        public static readonly RoutedEvent EditEndedEvent = EventManager.RegisterRoutedEvent(
            "EditEnded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Row));

        public event CancelRoutedEventHandler EditEnding
        {
            add { AddHandler(EditEndingEvent, value); }
            remove { RemoveHandler(EditEndingEvent, value); }
        }

        public event RoutedEventHandler EditEnded
        {
            add { AddHandler(EditEndedEvent, value); }
            remove { RemoveHandler(EditEndedEvent, value); }
        }
    }

    public class DataRow : Row
    {
    }

    public class InsertionRow : DataRow
    {
    }

    public class Cell : ContentControl
    {
        public static readonly RoutedEvent EditBeginningEvent = EventManager.RegisterRoutedEvent(
            "EditBeginning", RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Cell));

        public static readonly RoutedEvent EditEndingEvent = EventManager.RegisterRoutedEvent(
            "EditEnding", RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Cell));

        public event CancelRoutedEventHandler EditBeginning
        {
            add { AddHandler(EditBeginningEvent, value); }
            remove { RemoveHandler(EditBeginningEvent, value); }
        }

        public event CancelRoutedEventHandler EditEnding
        {
            add { AddHandler(EditEndingEvent, value); }
            remove { RemoveHandler(EditEndingEvent, value); }
        }

        public string FieldName { get; set; }

        /// <summary>
        /// Puts back the item's value; the edit then ends with it.
        /// </summary>
        public void CancelEdit()
        {
            BindingOperations.GetBindingExpression(this, ContentProperty).UpdateTarget();
        }

        /// <summary>
        /// Takes the text typed in the cell's text box into the content, as the field's type where the
        /// text converts to it.
        /// </summary>
        internal void TakeEditorValue()
        {
            if (Keyboard.FocusedElement is TextBox box && IsAncestorOf(box))
                BindingOperations.GetBindingExpression(box, TextBox.TextProperty)?.UpdateSource();
            var property = TypeDescriptor.GetProperties(DataContext).Find(FieldName, false);
            if (!(Content is string text) || property == null || property.PropertyType == typeof(string))
                return;
            try
            {
                Content = property.Converter.ConvertFrom(null, Language.GetSpecificCulture(), text);
            }
            catch (Exception)
            {
                // A text that does not convert stays text; the item's property rejects it on commit.
            }
        }
    }

    public class DataCell : Cell
    {
    }
}
