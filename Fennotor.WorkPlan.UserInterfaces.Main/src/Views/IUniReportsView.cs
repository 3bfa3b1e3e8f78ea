/*
 * Reports window shown without arguments or a result.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IUniReportsView : IView
    {
        void ShowView();
    }
}
