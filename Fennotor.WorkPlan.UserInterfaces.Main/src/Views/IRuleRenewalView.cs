/*
 * Rule renewal dialog shown without arguments, returning a bool result.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    using Fennotor.WorkPlan.UI.Interfaces;

    public interface IRuleRenewalView : IView
    {
        bool ShowView();
    }
}
