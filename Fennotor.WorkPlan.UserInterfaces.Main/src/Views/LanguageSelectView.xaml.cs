/*
 * Shows a modal dialog for choosing a language. Confirming saves the choice through the view model
 * and sets a true dialog result, which ShowView returns. Any other way of closing returns false.
 */
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Fennotor.WorkPlan.UI.Interfaces;
using System.Windows;
using System.Windows.Input;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for LanguageSelectView.xaml
    /// </summary>
    public partial class LanguageSelectView : Window, ILanguageSelectView
    {
        private readonly LanguageSelectViewModel viewModel;
        public LanguageSelectView(LanguageSelectViewModel viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();

            DataContext = this.viewModel;
        }

        public bool ShowView()
        {
            return this.ShowDialog().GetValueOrDefault();
        }

        private void ConfirmCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            viewModel.SaveLanguage();
            // Setting DialogResult on a window shown with ShowDialog also closes it.
            DialogResult = true;
        }
    }
}
