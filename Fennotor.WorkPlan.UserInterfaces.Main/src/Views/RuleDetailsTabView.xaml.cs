/*
 * Backs the rule details tab, whose grid layout is persisted like the row details grid but under
 * its own category and key prefix. The layout for the current selection group mode is loaded when
 * the control is initialized. It is written back as XML when the shutdown observer fires.
 */
using System;
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid.Settings;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for RuleDetailsTabView.xaml
    /// </summary>
    public partial class RuleDetailsTabView : IDetailTabView
    {
      private const string GSCategory = "WorkPlanView_RuleDetailsTab";

      private RuleDetailsTabViewModel viewModel;
      private readonly IGSettingsRepository gsettings;
      private readonly ISelection selection;
      private readonly IShutdownObserver shutdownObserver;

      public RuleDetailsTabView(ISelection selection, IGSettingsRepository gsettings, IShutdownObserver shutdownObserver)
      {
        this.selection = selection;
        this.gsettings = gsettings;
        this.shutdownObserver = shutdownObserver;

        DataContext = viewModel;

        InitializeComponent();

        this.shutdownObserver.ShuttingDown += shutdownObserver_ShuttingDown;
      }

      public IDetailTabViewModel ViewModel
      {
        get
        {
          return viewModel;
        }
        set
        {
          // Any value that is not a RuleDetailsTabViewModel leaves both the field and the
          // DataContext null.
          viewModel = value as RuleDetailsTabViewModel;
          DataContext = viewModel;
        }
      }

      void shutdownObserver_ShuttingDown(object sender, EventArgs e)
      {
        SaveGridSettings();
      }

      private void SaveGridSettings()
      {
        // The group mode is read at save time, so the layout is stored under whatever mode is
        // active at shutdown, which may differ from the one it was loaded for.
        gsettings.Set(GSCategory, "RuleDetailsGrid_Settings_" + selection.GroupMode, RuleDetailsGrid.GetUserSettings().ToXmlString());
      }

      private void LoadGridSettings()
      {
        var settingsStr = gsettings.Get(GSCategory, "RuleDetailsGrid_Settings_" + selection.GroupMode);
        if (settingsStr != null)
        {
          // A missing value, or one that deserializes to null, leaves the grid's defaults in
          // place.
          var settings = SerializeUtils.FromXmlString<SettingsRepository>(settingsStr);
          if (settings != null)
          {
            RuleDetailsGrid.LoadUserSettings(settings, Xceed.Wpf.DataGrid.Settings.UserSettings.All);
          }
        }
      }

      private void RuleDetailsTabView_OnInitialized(object sender, EventArgs e)
      {
        LoadGridSettings();
      }
    }
}
