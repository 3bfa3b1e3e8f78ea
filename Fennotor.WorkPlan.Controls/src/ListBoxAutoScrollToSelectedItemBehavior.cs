/*
 * Keeps a ListBox's selected item scrolled into view while the attached IsEnabled flag is true.
 * Turning the flag on registers a value-changed listener for SelectedItem through a
 * DependencyPropertyDescriptor, and turning it off removes that listener.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Fennotor.WorkPlan.Controls
{
    public static class ListBoxAutoScrollToSelectedItemBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached
        (
            "IsEnabled",
            typeof(Boolean),
            typeof(ListBoxAutoScrollToSelectedItemBehavior),
            new PropertyMetadata(false, new PropertyChangedCallback(IsEnabledPropertyChanged))
        );

        public static void SetIsEnabled(UIElement element, Boolean value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static Boolean GetIsEnabled(UIElement element)
        {
            return (Boolean)element.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// This callback runs only when the value actually changes, so the listener is added once
        /// per switch to true; elements that are not a ListBox accept the flag but get no behavior.
        /// </summary>
        private static void IsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBox uiElement = d as ListBox;
            if (uiElement == null)
                return;

            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(ListBox.SelectedItemProperty, typeof(ListBox));
            if ((Boolean)e.NewValue)
                descriptor.AddValueChanged(uiElement, SelectedItem_Changed);
            else
                descriptor.RemoveValueChanged(uiElement, SelectedItem_Changed);
        }

        /// <summary>
        /// Scrolls to whatever is selected at the moment of the change.
        /// </summary>
        private static void SelectedItem_Changed(object sender, EventArgs e)
        {
            (sender as ListBox).ScrollIntoView((sender as ListBox).SelectedItem);
        }
    }
}
