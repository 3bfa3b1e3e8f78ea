/*
 * Hosts the budget grid in a detail tab and keeps the grid's user layout across sessions. The
 * layout is loaded when the control is initialized and saved when the shutdown observer raises
 * ShuttingDown. Both use a key that ends with the selection's current group mode, so each group
 * mode keeps its own layout. The view model arrives through ViewModel and becomes the data
 * context.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Settings;
using Fennotor.Common.Exceptions;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Controls.Commands;
using Fennotor.WorkPlan.Data.EFModels;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.DefaultValues;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Resources;
using Fennotor.WorkPlan.Security;
using Fennotor.WorkPlan.Strings;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UniInterop;
using Fennotor.WorkPlan.UserInterfaces.Main.Exceptions;
using Fennotor.WorkPlan.UserInterfaces.Main.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection.Filters;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using MoreLinq;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public partial class BudgetDetailsTabView : UserControl, IDetailTabView
    {
        private const string GSCategory = "WorkPlanView_BudgetDetailsTab";

        private readonly IGSettingsRepository gsettings;
        private readonly ISelection selection;
        private readonly IShutdownObserver shutdownObserver;
        private BudgetDetailsTabViewModel viewModel;

        public BudgetDetailsTabView(ISelection selection, IGSettingsRepository gsettings, IShutdownObserver shutdownObserver)
        {
            this.selection = selection;
            this.gsettings = gsettings;
            this.shutdownObserver = shutdownObserver;

            InitializeComponent();

            this.shutdownObserver.ShuttingDown += shutdownObserver_ShuttingDown;
        }


        public IDetailTabViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                // A value that is not a BudgetDetailsTabViewModel becomes null here, and the data
                // context is cleared with it.
                viewModel = value as BudgetDetailsTabViewModel;
                DataContext = viewModel;
            }
        }


        private void shutdownObserver_ShuttingDown(object sender, EventArgs e)
        {
            SaveGridSettings();
        }

        /// <summary>
        /// The key uses the group mode in effect at shutdown, such as "BudgetGrid_Settings_"
        /// followed by the mode. If the mode changed after loading, this layout is stored under the
        /// new mode and the entry that was read is left as it was.
        /// </summary>
        private void SaveGridSettings()
        {
            this.gsettings.Set(
                GSCategory,
                "BudgetGrid_Settings_" + selection.GroupMode,
                BudgetGrid.GetUserSettings().ToXmlString());
        }

        private void LoadGridSettings()
        {
            var s = this.gsettings.Get(GSCategory, "BudgetGrid_Settings_" + selection.GroupMode);
            // A missing entry, or one that FromXmlString turns into null, leaves the grid's
            // current layout untouched.
            if (s == null) { return; }
            var repository = s.FromXmlString<SettingsRepository>();
            if (repository == null) { return; }

            // UserSettings.All applies every kind of setting held in the stored repository rather
            // than a subset.
            BudgetGrid.LoadUserSettings(repository, UserSettings.All);
        }

        private void BudgetDetailsTabView_OnInitialized(object sender, EventArgs e)
        {
            LoadGridSettings();
        }
    }
}
