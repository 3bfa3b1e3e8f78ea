/*
 * Dialog for editing employee colour settings, returning a bool when shown.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IEmployeeColorSettingsView : IView
    {
        bool ShowView ();
    }
}
