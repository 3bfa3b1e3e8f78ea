// Stands in for the Xceed DataGrid for WPF rows and cells with their cancelable edit events.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);

    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }
    }

    public class Row : Control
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

        /// <summary>
        /// Commits the row's item unless an EditEnding handler cancels.
        /// </summary>
        public void EndEdit()
        {
            var args = new CancelRoutedEventArgs(EditEndingEvent, this);
            RaiseEvent(args);
            if (args.Cancel)
                return;
            (DataContext as IEditableObject)?.EndEdit();
            RaiseEvent(new RoutedEventArgs(EditEndedEvent, this));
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

        private object originalContent;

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

        public bool IsBeingEdited { get; private set; }

        public void BeginEdit()
        {
            if (IsBeingEdited || Raise(EditBeginningEvent))
                return;
            originalContent = Content;
            IsBeingEdited = true;
        }

        public void EndEdit()
        {
            if (IsBeingEdited && !Raise(EditEndingEvent))
                IsBeingEdited = false;
        }

        /// <summary>
        /// Leaves edit mode and puts back the content the cell had when the edit began.
        /// </summary>
        public void CancelEdit()
        {
            if (!IsBeingEdited)
                return;
            Content = originalContent;
            IsBeingEdited = false;
        }

        private bool Raise(RoutedEvent routedEvent)
        {
            var args = new CancelRoutedEventArgs(routedEvent, this);
            RaiseEvent(args);
            return args.Cancel;
        }
    }

    public class DataCell : Cell
    {
    }
}
