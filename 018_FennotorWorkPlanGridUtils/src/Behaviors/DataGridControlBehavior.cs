using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.GridUtils.Behaviors
{
    public static class DataGridControlBehavior
    {
        /// <summary>
        /// The handler is attached in the setter, not in a change callback, so only calls through
        /// SetEndEditOnFocusLost hook or unhook the event.
        /// </summary>
        public static readonly DependencyProperty EndEditOnFocusLostProperty = DependencyProperty.RegisterAttached("EndEditOnFocusLost", typeof(bool), typeof(DataGridControl), new PropertyMetadata(false));

        public static bool GetEndEditOnFocusLost(DataGridControl element)
        {
            return (bool)element.GetValue(EndEditOnFocusLostProperty);
        }

        public static void SetEndEditOnFocusLost(DataGridControl element, bool value)
        {
            var oldValue = GetEndEditOnFocusLost(element);
            // Compares with the old value so the handler is never added twice or removed when it
            // was not added.
            if (value && !oldValue)
                element.PreviewLostKeyboardFocus += DataGridControl_PreviewLostKeyboardFocus;
            else if (!value && oldValue)
                element.PreviewLostKeyboardFocus -= DataGridControl_PreviewLostKeyboardFocus;

            element.SetValue(EndEditOnFocusLostProperty, value);
        }

        private static void DataGridControl_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var dataGrid = sender as DataGridControl;
            // Focus moving between the grid's own parts is ignored; editing ends only when focus
            // leaves the grid completely.
            if (dataGrid.IsKeyboardFocusWithin)
                return;

            // The result is ignored and focus still moves even when the value is rejected.
            GridUtil.EnsureEndEdit(dataGrid);
        }
    }
}
