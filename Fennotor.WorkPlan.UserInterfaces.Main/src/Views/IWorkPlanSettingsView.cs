/*
 * Work plan settings dialog shown without arguments, returning a bool.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IWorkPlanSettingsView : IView
    {
        bool ShowView();
    }
}
