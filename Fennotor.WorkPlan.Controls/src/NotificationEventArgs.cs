/*
 * Carries one notification object from a source to ToastNotificationControl, which shows it.
 */
using System;

namespace Fennotor.WorkPlan.Controls
{
    public class NotificationEventArgs : EventArgs
    {
        public object Item { get; private set; }

        public NotificationEventArgs(object item)
        {
            Item = item;
        }
    }
}
