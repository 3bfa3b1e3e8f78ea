/*
 * The main application window, shown without arguments or a result.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IMainView : IView
    {
        void ShowView();
    }
}
