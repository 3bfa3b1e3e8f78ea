using System.Collections.ObjectModel;
using Fennotor.WorkPlan.UserInterfaces.Main.EventArguments;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The notifications the window has shown, newest first.
    /// </summary>
    public class UserNotificationsViewModel : IDetailTabViewModel
    {
        private readonly IStringProvider strings;

        public UserNotificationsViewModel(IUserNotifier userNotifier, IStringProvider strings)
        {
            this.strings = strings;
            userNotifier.NotificationReceived += (sender, e) => Notifications.Insert(0, e);
        }

        public ObservableCollection<NotificationReceivedEventArgs> Notifications { get; } = new ObservableCollection<NotificationReceivedEventArgs>();

        public int OrderPriority => 40;

        public string HeaderText => strings.Get("workplan.user_notifications.tab_header");

        public bool HasChanges()
        {
            return false;
        }

        public void Refresh()
        {
            // Notifications arrive as they are sent; there is nothing to fetch.
        }

        public void Save()
        {
            // Nothing here is editable.
        }
    }
}
