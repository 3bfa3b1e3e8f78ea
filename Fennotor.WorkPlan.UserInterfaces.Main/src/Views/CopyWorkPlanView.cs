/*
 * Runs the copy work plan wizard as a modal window for one employee and reports whether any plans
 * were copied. ShowView passes the employee number to the view model before showing the dialog.
 * The wizard's finish handler has the view model do the copy and then sets the dialog result,
 * which closes the window. Window placement and the copy plans grid layout are restored on Loaded
 * and saved on Closing as one XML entry.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using Fennotor.WorkPlan.Controls;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Settings;
using Fennotor.Common.Exceptions;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Data.EFModels;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.UserInterfaces.Main.Exceptions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.Resources;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for CopyWorkPlanView.xaml
    /// </summary>
    public partial class CopyWorkPlanView : Window, ICopyWorkPlanView
    {
        private readonly CopyWorkPlanViewModel viewModel;
        private readonly IGSettingsRepository gsettings;

        private const string GSCategory = "WorkPlan_CopyWorkPlanView";


        public CopyWorkPlanView(CopyWorkPlanViewModel viewModel, IGSettingsRepository gsettings)
        {
            this.viewModel = viewModel;
            this.gsettings = gsettings;

            InitializeComponent();

            DataContext = this.viewModel;
        }


        /// <summary>
        /// Returns false when the window closes without a dialog result, as through the wizard's
        /// close handler, because GetValueOrDefault maps null to false.
        /// </summary>
        public bool ShowView(int employeeRef)
        {
            viewModel.EmployeeNo = employeeRef;
            return ShowDialog().GetValueOrDefault();
        }

        private void ToEmployeeSource_OnInitializingNewItem(object sender, DataGridItemEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every close, including the one caused by setting DialogResult, so the layout is
        /// saved however the wizard ends.
        /// </summary>
        private void SavePreferences()
        {
            var pref = new CopyWorkPlanViewPreferences
            {
                WindowPreferences = new WindowPreferences(this),
                CopyPlansGridSettings = CopyPlansGrid.GetUserSettings()
            };

            gsettings.Set(GSCategory, "Preferences", pref.ToXmlString());
        }

        private void LoadPreferences()
        {
            var pref = gsettings.Get(GSCategory, "Preferences").FromXmlString<CopyWorkPlanViewPreferences>();
            if (pref == null) { return; }

            // Each part is optional, and missing window placement or grid settings are skipped.
            pref.WindowPreferences?.Apply(this);

            if (pref.CopyPlansGridSettings != null)
            {
                CopyPlansGrid.LoadUserSettings(pref.CopyPlansGridSettings, UserSettings.All);
            }

        }

        private void CopyWorkPlanView_OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadPreferences();
        }

        private void CopyWorkPlanView_OnClosing(object sender, CancelEventArgs e)
        {
            SavePreferences();
        }

        private void Wizzard_OnFinish(object sender, Wizzard.FinishEventArgs e)
        {
            viewModel.Finish();
            e.Cancel = true;
            // Setting DialogResult closes the modal window. It is true only when the view model
            // reports at least one copied plan, so finishing with PlansCopied at 0 makes ShowView
            // return false.
            DialogResult = viewModel.PlansCopied > 0;
        }

        private void Wizzard_OnClose(object sender, EventArgs e)
        {
            this.Close();
        }

        
        /// <summary>
        /// Written and read as a whole under the single "Preferences" key, and either property may
        /// be null when read back.
        /// </summary>
        public class CopyWorkPlanViewPreferences
        {
            public WindowPreferences WindowPreferences { get; set; }
            public SettingsRepository CopyPlansGridSettings { get; set; }
        }
    }
}
