/*
 * Exposes one event through which a source passes each notification to its subscribers.
 */
using System;

namespace Fennotor.WorkPlan.Controls
{
    public interface INotificationsSource
    {
        event EventHandler<NotificationEventArgs> NotificationReceived;
    }
}
