/*
 * Logs each user notification at debug level and then raises NotificationReceived with the same
 * type and message. When nothing has subscribed, the notification is only logged.
 */
using System;
using Fennotor.WorkPlan.Logging.Logging;
using Fennotor.WorkPlan.UserInterfaces.Main.EventArguments;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Services
{
    public class UserNotifier : IUserNotifier
    {
        #region Fields

        private static readonly ILog Logger = LogProvider.For<UserNotifier>();

        #endregion

        #region Events

        public event EventHandler<NotificationReceivedEventArgs> NotificationReceived;

        #endregion

        #region Methods

        public void Notify(NotificationType type, String message)
        {
            Logger.DebugFormat("User notification received: [{Type}] {Message}", type, message);

            // With no subscribers the event field is null, so raising is skipped rather than
            // throwing.
            if (NotificationReceived != null)
                NotificationReceived(this, new NotificationReceivedEventArgs(type, message));
        }

        #endregion
    }
}
