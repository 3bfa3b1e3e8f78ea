/*
 * Shows a modal wizard window that builds a budget from a template. ShowView stores the template
 * id on the view model and then opens the dialog. On load, the saved window preferences are
 * applied and the view model is refreshed. Moving forward onto the preview page triggers
 * generation, Finish saves, and closing persists the window preferences.
 */
using System.CodeDom.Compiler;
using System.Windows;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Controls;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    ///     Interaction logic for GenerateBudgetFromTemplateView.xaml
    /// </summary>
    public partial class GenerateBudgetFromTemplateView : IGenerateBudgetFromTemplateView
    {
        /// <summary>
        /// Category key shared by SavePreferences and LoadPreferences, so a later load reads what
        /// the last close wrote.
        /// </summary>
        private const string ViewCategoryName = "WorkPlan_GenerateBudgetFromTemplateView";
        private readonly GenerateBudgetFromTemplateViewModel viewModel;
        private readonly IGSettingsRepository gsettings;

        public GenerateBudgetFromTemplateView(GenerateBudgetFromTemplateViewModel viewModel, IGSettingsRepository gsettings)
        {
            this.viewModel = viewModel;
            this.gsettings = gsettings;

            InitializeComponent();

            // Set after InitializeComponent so the XAML bindings resolve against the injected view
            // model.
            DataContext = this.viewModel;
        }

        public bool ShowView(int budgetTemplateId)
        {
            // Assigned before ShowDialog so the id is already set when the Loaded handler calls
            // Refresh.
            viewModel.BudgetTemplateId = budgetTemplateId;
            // A null dialog result counts as false.
            return ShowDialog().GetValueOrDefault();
        }

        private void GenerateBudgetFromTemplateView_OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadPreferences();
            viewModel.Refresh();
        }

        private void Wizzard_OnPageChanged(object sender, Wizzard.PageChangedEventArgs e)
        {
            // Generation runs only when navigating forward onto the page whose Ref is
            // "PreviewPage", not when moving backward.
            if (e.Direction == Wizzard.NavigateDirection.Next && e.NewPage.Ref == "PreviewPage")
            {
                viewModel.Generate();
            }
        }

        /// <summary>
        /// Finish is offered on the preview page only while the generated budget is valid.
        /// </summary>
        private void Wizzard_OnFinish(object sender, Wizzard.FinishEventArgs e)
        {
            viewModel.Save();
        }

        private void Wizzard_OnClose(object sender, System.EventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            SavePreferences();
        }

        private void SavePreferences()
        {
            var prefs = new WindowPreferences(this);
            gsettings.Set(ViewCategoryName, "WindowPreferences", prefs.ToXmlString());
        }

        private void LoadPreferences()
        {
            var prefs = gsettings.Get(ViewCategoryName, "WindowPreferences").FromXmlString<WindowPreferences>();
            // When no preferences come back, the window keeps its XAML size and position.
            if (prefs != null) prefs.Apply(this);
        }
    }
}
