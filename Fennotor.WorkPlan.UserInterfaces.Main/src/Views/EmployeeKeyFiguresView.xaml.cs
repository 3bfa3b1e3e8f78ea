/*
 * Detail tab control whose DataContext follows the view model it is given.
 */
using System.Windows.Controls;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public partial class EmployeeKeyFiguresView : UserControl, IDetailTabView
    {
        private EmployeeKeyFiguresViewModel viewModel;

        public EmployeeKeyFiguresView()
        {
            InitializeComponent();
        }

        public IDetailTabViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                // A view model of another type becomes null here, which also clears DataContext.
                viewModel = value as EmployeeKeyFiguresViewModel;
                DataContext = viewModel;
            }
        }
    }
}
