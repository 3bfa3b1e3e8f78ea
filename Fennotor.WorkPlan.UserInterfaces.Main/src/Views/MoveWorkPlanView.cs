/*
 * Runs the move work plan wizard as a modal window for one employee. ShowView hands the employee
 * number to the view model and waits until the dialog closes. Finishing has the view model do the
 * move and reports true, while the close handler ends with no dialog result. Window placement and
 * the layouts of the move rules and move singles grids are restored on Loaded and saved on Closing
 * as one XML entry.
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
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Data.EFModels;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.UserInterfaces.Main.Exceptions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for MoveWorkPlanView.xaml
    /// </summary>
    public partial class MoveWorkPlanView : Window, IMoveWorkPlanView
    {
        private readonly MoveWorkPlanViewModel viewModel;
        private readonly IGSettingsRepository gsettings;

        private const string GSCategory = "WorkPlan_MoveWorkPlanView";

        public MoveWorkPlanView(MoveWorkPlanViewModel viewModel, IGSettingsRepository gsettings)
        {
            this.viewModel = viewModel;
            this.gsettings = gsettings;

            InitializeComponent();

            this.DataContext = this.viewModel;
        }


        public bool ShowView(int employeeRef)
        {
            viewModel.EmployeeNo = employeeRef;
            // A close without a dialog result gives null, which GetValueOrDefault turns into
            // false.
            return ShowDialog().GetValueOrDefault();
        }

        private void SavePreferences()
        {
            // Captured on every close, including the one caused by setting DialogResult, so the
            // layouts are kept however the wizard ends.
            var pref = new MoveWorkPlanViewPreferences
            {
                WindowPreferences = new WindowPreferences(this),
                MoveRulesGridSettings = MoveRulesGrid.GetUserSettings(),
                MoveSinglesGridSettings = MoveSinglesGrid.GetUserSettings()
            };

            gsettings.Set(GSCategory, "Preferences", pref.ToXmlString());
        }

        private void LoadPreferences()
        {
            var pref = gsettings.Get(GSCategory, "Preferences").FromXmlString<MoveWorkPlanViewPreferences>();
            if (pref == null) { return; }

            // Each part is optional: a null placement or grid entry is skipped while the other
            // entries are still applied.
            pref.WindowPreferences?.Apply(this);

            if (pref.MoveRulesGridSettings != null)
            {
                MoveRulesGrid.LoadUserSettings(pref.MoveRulesGridSettings, UserSettings.All);
            }

            if (pref.MoveSinglesGridSettings != null)
            {
                MoveSinglesGrid.LoadUserSettings(pref.MoveSinglesGridSettings, UserSettings.All);
            }
        }

        private void MoveWorkPlanView_OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadPreferences();
        }

        private void MoveWorkPlanView_OnClosing(object sender, CancelEventArgs e)
        {
            SavePreferences();
        }

        private void Wizzard_OnFinish(object sender, Wizzard.FinishEventArgs e)
        {
            viewModel.Finish();
            e.Cancel = true;
            // Unlike the copy wizard, the result does not depend on any count from the view model.
            // Setting it closes the window, which triggers the save in the Closing handler.
            DialogResult = true;
        }

        private void Wizzard_OnClose(object sender, EventArgs e)
        {
            this.Close();
        }

        
        /// <summary>
        /// Bundles all three saved parts so that they are written and read under one "Preferences"
        /// key, and any of them may be null when read back.
        /// </summary>
        public class MoveWorkPlanViewPreferences
        {
            public WindowPreferences WindowPreferences { get; set; }
            public SettingsRepository MoveRulesGridSettings { get; set; }
            public SettingsRepository MoveSinglesGridSettings { get; set; }
        }
    }
}
