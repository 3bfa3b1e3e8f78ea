/*
 * Raises ItemClicked with the data item under the pointer whenever the left button is released
 * over one of the control's item containers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fennotor.WorkPlan.Controls
{
    /// <summary>
    /// Items control that reports which item was clicked.
    /// </summary>
    public class ToastNotificationItemsControl : ItemsControl
    {
        public event EventHandler<ItemClickedEventArgs> ItemClicked;

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // ContainerFromElement walks up from the clicked element to its item container and
            // gives null for a click outside any item, which then raises nothing.
            DependencyObject container = ContainerFromElement(e.OriginalSource as DependencyObject);
            if (container != null && ItemClicked != null)
                ItemClicked(this, new ItemClickedEventArgs(ItemContainerGenerator.ItemFromContainer(container)));
        }

        public class ItemClickedEventArgs : EventArgs
        {
            public object Item { get; private set; }

            public ItemClickedEventArgs(object item)
            {
                Item = item;
            }
        }
    }
}
