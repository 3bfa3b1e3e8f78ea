/*
 * Carries the type and text of one user notification to event handlers; both values are fixed by
 * the constructor, since outside code cannot set either property.
 */
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.EventArguments
{
    public class NotificationReceivedEventArgs : EventArgs
    {
        #region Constructors

        public NotificationReceivedEventArgs(NotificationType type, String message)
        {
            Type = type;
            Message = message;
        }

        #endregion

        #region Properties

        public NotificationType Type { get; private set; }
        public String Message { get; private set; }

        #endregion
    }
}
