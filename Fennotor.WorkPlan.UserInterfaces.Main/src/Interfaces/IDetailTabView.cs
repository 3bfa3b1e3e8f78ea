/*
 * A view for a detail tab, bound to a settable tab view model.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
    public interface IDetailTabView
    {
        IDetailTabViewModel ViewModel { get; set; }
    }
}
