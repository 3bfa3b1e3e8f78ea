/*
 * Modal dialog bound to HourImportViewModel, which is refreshed when the window loads and again on
 * every Refresh button click.
 */
using System.Windows;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public partial class HourImportView : Window, IHourImportView
    {
        private readonly HourImportViewModel viewModel;

        public HourImportView(HourImportViewModel viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
            DataContext = viewModel;
        }

        public void ShowView()
        {
            ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel.Refresh();
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Refresh();
        }
    }
}
