/*
 * A modal window in which the user picks a file for the view model's current script and hands its
 * path to the view model to parse. The view model holds all state. ShowView waits for the window
 * to close and then reports the view model's import flag. The Cancel button and closing the window
 * both call Cancel on the view model.
 */
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using Fennotor.WorkPlan.UI.ViewInterfaces;

namespace Fennotor.WorkPlan.Import.GUI.Views
{
    /// <summary>
    /// Runs a chosen script over a chosen file into the staging tables.
    /// </summary>
    public partial class WorkPlanImportFileView : Window, IWorkPlanImportFileView
    {
        private readonly FileImportViewModel viewModel;

        public WorkPlanImportFileView(FileImportViewModel viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// True when a run has saved plans to staging.
        /// </summary>
        public bool ShowView()
        {
            ShowDialog();
            return viewModel.HasImported;
        }

        private void ReadFileButton_Click(object sender, RoutedEventArgs e)
        {
            // The file filter comes from the current script, so CurrentScript must be set before
            // this button is clicked.
            var dialog = new OpenFileDialog { Filter = viewModel.CurrentScript.DialogFilter };
            if (dialog.ShowDialog(this) == true)
                viewModel.ParseInputFile(dialog.FileName);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Cancel();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            viewModel.Cancel();
        }
    }
}
