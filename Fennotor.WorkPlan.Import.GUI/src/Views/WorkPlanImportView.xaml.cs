/*
 * A WPF dialog whose events drive a WorkPlanImportViewModel. It lists the staged plans on load,
 * opens a file-reading view and lists again when that view reports success, and runs the import,
 * showing import errors in a message box. ShowView blocks until the window closes.
 */
using System.Windows;
using Fennotor.WorkPlan.Import.Exceptions;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UI.ViewInterfaces;

namespace Fennotor.WorkPlan.Import.GUI.Views
{
    /// <summary>
    /// Lists the staged plans, reads more from files and imports them as work plans.
    /// </summary>
    public partial class WorkPlanImportView : Window, IWorkPlanImportView
    {
        private readonly WorkPlanImportViewModel viewModel;
        private readonly IViewFactory<IWorkPlanImportFileView> workPlanImportFileViewFactory;

        public WorkPlanImportView(WorkPlanImportViewModel viewModel, IViewFactory<IWorkPlanImportFileView> workPlanImportFileViewFactory)
        {
            this.viewModel = viewModel;
            this.workPlanImportFileViewFactory = workPlanImportFileViewFactory;
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// True when plans were imported.
        /// </summary>
        public bool ShowView()
        {
            ShowDialog();
            return viewModel.HasImported;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            viewModel.Refresh();
        }

        private void ReadFileButton_Click(object sender, RoutedEventArgs e)
        {
            // The list is reloaded only when the file view reports true.
            if (workPlanImportFileViewFactory.CreateView().ShowView())
                viewModel.Refresh();
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                viewModel.Import();
            }
            catch (WorkPlanImportException ex)
            {
                // Only WorkPlanImportException is caught here; any other exception leaves the
                // handler and skips the refresh.
                MessageBox.Show(ex.Message, Title);
            }
            // This also runs after a caught failure, so the list shows the state after a partial
            // import.
            viewModel.Refresh();
        }
    }
}
