using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.GridUtils.Behaviors
{
    public static class DataGridControlBehavior
    {
        /// <summary>
        /// The handler is attached in the change callback, so markup, styles and bindings hook or
        /// unhook the event as the setter does.
        /// </summary>
        public static readonly DependencyProperty EndEditOnFocusLostProperty = DependencyProperty.RegisterAttached("EndEditOnFocusLost", typeof(bool), typeof(DataGridControlBehavior), new PropertyMetadata(false, OnEndEditOnFocusLostChanged));

        public static bool GetEndEditOnFocusLost(DataGridControl element)
        {
            return (bool)element.GetValue(EndEditOnFocusLostProperty);
        }

        public static void SetEndEditOnFocusLost(DataGridControl element, bool value)
        {
            element.SetValue(EndEditOnFocusLostProperty, value);
        }

        private static void OnEndEditOnFocusLostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as DataGridControl;
            if (element == null) return;
            var value = (bool)e.NewValue;
            var oldValue = (bool)e.OldValue;
            // Compares with the old value so the handler is never added twice or removed when it
            // was not added.
            if (value && !oldValue)
                element.LostKeyboardFocus += DataGridControl_LostKeyboardFocus;
            else if (!value && oldValue)
                element.LostKeyboardFocus -= DataGridControl_LostKeyboardFocus;
        }

        private static void DataGridControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var dataGrid = sender as DataGridControl;
            // Raised after focus has moved, so focus moving between the grid's own parts is
            // ignored; editing ends only when focus leaves the grid completely.
            if (dataGrid.IsKeyboardFocusWithin)
                return;

            // The result is ignored and focus still moves even when the value is rejected.
            GridUtil.EnsureEndEdit(dataGrid);
        }
    }
}
