using System.Windows;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
  using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
  using Xceed.Wpf.DataGrid;

  public partial class WorkPlanColorSettingsWindow : Window, IEmployeeColorSettingsView  {
        private WorkPlanColorSettingsViewModel viewModel;

        public WorkPlanColorSettingsWindow(WorkPlanColorSettingsViewModel viewModel) {
            this.viewModel = viewModel;
            // Set before DataContext and InitializeComponent, so the OK button binds to the
            // command on first load.
            this.viewModel.ConfirmCommand = new Fennotor.Common.Utils.WPF.DelegateCommand(Confirm, null);
            DataContext = this.viewModel;

            InitializeComponent();
        }

        private void Confirm(object o)
        {
            this.viewModel.Save();
            // Saves first, then closes with DialogResult true.
            DialogResult = true;
            this.Close();
        }

        public bool ShowView()
        {
            // True after OK has saved; a close without a DialogResult returns false.
            return ShowDialog() ?? false;
        }
    }
}
