/*
 * Turns a set of detail tab view models into WPF tab items for display.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
    using System.Collections.Generic;
    using System.Windows.Controls;

    public interface IDetailTabItemSource
    {
        IEnumerable<TabItem> CreateTabItems(IEnumerable<IDetailTabViewModel> viewModels);
    }
}
