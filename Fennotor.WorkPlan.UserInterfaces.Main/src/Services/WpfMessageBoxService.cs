/*
 * Shows modal WPF message boxes, either with OK only or as an OK/Cancel prompt that reports
 * whether OK was chosen.
 */
using System.Windows;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Services
{
    public class WpfMessageBoxService : IMessageBoxService
    {
        #region Methods

        public void MessageBox(string message, string caption, MessageBoxImage icon)
        {
            System.Windows.MessageBox.Show(message, caption, MessageBoxButton.OK, icon);
        }

        public bool OkCancelPrompt(string message, string caption, MessageBoxImage icon)
        {
            // Cancel, Escape or closing the window all give a result other than OK, so they return
            // false.
            return System.Windows.MessageBox.Show(message, caption, MessageBoxButton.OKCancel, icon) == MessageBoxResult.OK;
        }

        #endregion
    }
}
