/*
 * Accepts notifications made of a type and a message, and exposes an event whose arguments
 * describe a received notification.
 */
using System;
using System.Xml.Serialization;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
    public interface IUserNotifier
    {
        event EventHandler<EventArguments.NotificationReceivedEventArgs> NotificationReceived;
        void Notify(NotificationType type, string message);
    }
}
