/*
 * Maps detail-tab view model types to view types and turns a set of view models into WPF tab
 * items. Each view is resolved from the container and bound to its view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using SimpleInjector;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    class DetailTabItemSource : IDetailTabItemSource
    {
        private Container container;
        private Dictionary<Type, Type> viewMap = new Dictionary<Type, Type>();

        public DetailTabItemSource(Container container)
        {
            this.container = container;
        }

        public void Register<TViewModel, TView>()
            where TViewModel : class, IDetailTabViewModel
            where TView : class, IDetailTabView
        {
            // Dictionary.Add throws if the same view model type is registered twice.
            this.viewMap.Add(typeof(TViewModel), typeof(TView));
        }

        public IEnumerable<TabItem> CreateTabItems(IEnumerable<IDetailTabViewModel> viewModels)
        {
            // Tabs come out in ascending OrderPriority order. The lookup uses the exact runtime
            // type, so unmapped view models, subclasses included, get no tab. The sequence is
            // lazy: views are resolved only as it is enumerated, and each enumeration creates new
            // views.
            foreach (var viewModel in viewModels.OrderBy(vm=>vm.OrderPriority))
            {
                var vmType = viewModel.GetType();
                if (this.viewMap.ContainsKey(vmType))
                {
                    var viewType = this.viewMap[vmType];
                    var view = this.container.GetInstance(viewType) as IDetailTabView;
                    view.ViewModel = viewModel;
                    yield return new TabItem { Header = viewModel.HeaderText, Content = view };
                }
            }
        }
    }
}
