/*
 * Shows notifications as temporary toasts. Setting NotificationsSource subscribes to its
 * NotificationReceived event. Each received item is added to visibleItems on the UI thread, the
 * template's PART_ItemsControl displays that list, and a per-item timer removes the item after
 * Duration. Clicking an item removes it early.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Fennotor.WorkPlan.Controls
{
    [TemplatePart(Name = "PART_ItemsControl", Type = typeof(ToastNotificationItemsControl))]
    public class ToastNotificationControl : Control
    {
        static ToastNotificationControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToastNotificationControl),
                new FrameworkPropertyMetadata(typeof(ToastNotificationControl)));
        }

        public static readonly DependencyProperty NotificationsSourceProperty
            = DependencyProperty.Register("NotificationsSource", typeof(INotificationsSource), typeof(ToastNotificationControl),
                new FrameworkPropertyMetadata(null, (d, e) => ((ToastNotificationControl)d).NotificationsSource_Changed(e)));
        public INotificationsSource NotificationsSource
        {
            get { return (INotificationsSource)GetValue(NotificationsSourceProperty); }
            set { SetValue(NotificationsSourceProperty, value); }
        }

        /// <summary>
        /// The default display time is two seconds; the value is read when a toast is shown, so a
        /// change affects only later toasts.
        /// </summary>
        public static readonly DependencyProperty DurationProperty
            = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(ToastNotificationControl),
                new FrameworkPropertyMetadata(TimeSpan.FromSeconds(2)));
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// The one list the items control displays; received items are appended to it, and both the
        /// timers and clicks remove from it.
        /// </summary>
        private ObservableCollection<object> visibleItems = new ObservableCollection<object>();

        /// <summary>
        /// Without a matching PART_ItemsControl, notifications are still collected and expired, but
        /// nothing displays them.
        /// </summary>
        public override void OnApplyTemplate()
        {
            ToastNotificationItemsControl itemsControl
                = this.GetTemplateChild("PART_ItemsControl") as ToastNotificationItemsControl;
            if (itemsControl != null)
            {
                itemsControl.SetValue(ItemsControl.ItemsSourceProperty, this.visibleItems);
                itemsControl.ItemClicked += this.toastNotificationItemsControl_ItemClicked;
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Runs when NotificationsSource is set: leaves the old source's event and subscribes to the
        /// new source's.
        /// </summary>
        private void NotificationsSource_Changed(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
                ((INotificationsSource)e.OldValue).NotificationReceived -= this.NotificationsSource_NotificationReceived;
            if (e.NewValue != null)
                ((INotificationsSource)e.NewValue).NotificationReceived += this.NotificationsSource_NotificationReceived;
        }

        private void NotificationsSource_NotificationReceived(object sender, NotificationEventArgs e)
        {
            // Marshals the work to this control's dispatcher, so the list change and the
            // DispatcherTimer, which ticks on that dispatcher, both happen on the UI thread
            // whichever thread raised the event.
            this.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(() =>
                {
                    this.visibleItems.Add(e.Item);
                    DispatcherTimer visibilityTimer = new DispatcherTimer();
                    visibilityTimer.Interval = this.Duration;

                    // Stopping in the first Tick makes each timer fire once; if a click already
                    // removed the item, Remove simply returns false.
                    visibilityTimer.Tick += (sender2, e2) =>
                    {
                        ((DispatcherTimer)sender2).Stop();
                        this.visibleItems.Remove(e.Item);
                    };

                    visibilityTimer.Start();
                }));
        }

        private void toastNotificationItemsControl_ItemClicked(object sender, ToastNotificationItemsControl.ItemClickedEventArgs e)
        {
            // Removes the first equal entry; the item's timer keeps running and still attempts its
            // own removal later.
            this.visibleItems.Remove(e.Item);
        }
    }
}
