/*
 * Hosts the change log grid in a detail tab and keeps its user layout across sessions. The layout
 * is loaded when the control is initialized and saved when the shutdown observer raises
 * ShuttingDown. Both use a key that ends in the selection's group mode, so each group mode has a
 * separate saved layout.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Controls;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Settings;
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.Data.EFModels;
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.UserInterfaces.Main.Exceptions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public partial class ChangeLogView : UserControl, IDetailTabView
    {
        private const string GSCategory = "WorkPlanView_ChangeLogView";

        private readonly IGSettingsRepository gsettings;
        private readonly ISelection selection;
        private readonly IShutdownObserver shutdownObserver;
        private ChangeLogViewModel viewModel;

        public ChangeLogView(ISelection selection, IGSettingsRepository gsettings, IShutdownObserver shutdownObserver)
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
                // Any other view model type becomes null here, and the data context with it.
                viewModel = value as ChangeLogViewModel;
                DataContext = viewModel;
            }
        }


        private void shutdownObserver_ShuttingDown(object sender, EventArgs e)
        {
            SaveGridSettings();
        }

        private void SaveGridSettings()
        {
            // Saves under the group mode in effect at shutdown, so a mode switch after loading
            // writes to a different key than the one that was read.
            this.gsettings.Set(
                GSCategory, 
                "ChangesGrid_Settings_" + selection.GroupMode, 
                ChangesGrid.GetUserSettings().ToXmlString());
        }

        private void LoadGridSettings()
        {
            var s = this.gsettings.Get(GSCategory, "ChangesGrid_Settings_" + selection.GroupMode);
            // Returns early when nothing is stored or the XML yields no repository, which keeps
            // the grid's existing layout.
            if (s == null) { return; }
            var repository = s.FromXmlString<SettingsRepository>();
            if (repository == null) { return; }

            ChangesGrid.LoadUserSettings(repository, UserSettings.All);
        }

        private void ChangeLogView_OnInitialized(object sender, EventArgs e)
        {
            LoadGridSettings();
        }
    }
}
