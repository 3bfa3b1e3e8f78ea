/*
 * Shows message boxes with a caption and icon, either as plain messages or as an OK/Cancel
 * question with a bool result.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
    using System.Windows;

    public interface IMessageBoxService
    {
        void MessageBox(string message, string caption, MessageBoxImage icon);
        bool OkCancelPrompt(string message, string caption, MessageBoxImage icon);
    }
}
