/*
 * Backs a detail tab that shows the current row and its list of employees with amounts. The grid's
 * user layout is stored per selection group mode: it is loaded once the control is initialized and
 * saved when the application shuts down. Two buttons act on the view model's current row: one
 * spreads the total amount evenly, the other adds substitute candidates read from the database. A
 * grid hook fills in the amount still unassigned for each newly added employee row.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.UI.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;
using Xceed.Wpf.DataGrid;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// Interaction logic for RowDetailsView.xaml
    /// </summary>
    public partial class RowDetailsView : IDetailTabView
    {
      /// <summary>
      /// Settings category shared by the load and the save of this grid's layout; the key inside it
      /// also carries the group mode.
      /// </summary>
      private const string GSCategory = "WorkPlanView";

        private RowDetailsViewModel viewModel;
        private readonly ISelection selection;
        private readonly IGSettingsRepository gsettings;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly IShutdownObserver shutdownObserver;

        public RowDetailsView(ISelection selection, ISettingsRepository settings, IGSettingsRepository gsettings, IWorkPlanDbSource workPlanDbSource, IShutdownObserver shutdownObserver)
        {
            this.selection = selection;
            this.gsettings = gsettings;
            this.workPlanDbSource = workPlanDbSource;
            this.shutdownObserver = shutdownObserver;

            InitializeComponent();

            // The layout is saved only from this shutdown hook.
            this.shutdownObserver.ShuttingDown += shutdownObserver_ShuttingDown;
        }

        void shutdownObserver_ShuttingDown(object sender, EventArgs e)
        {
          SaveGridSettings();
        }

        private void btnToEmployeeDivideEqually_Click(object sender, RoutedEventArgs e)
        {
            var current = viewModel.CurrentRow;
            if (current == null)
            {
                return;
            }

            var items = current.ToEmployees;
            if (items.Count == 0)
            {
              return;
            }

            // Every entry gets the mean of the current amounts, so 10 and 20 both become 15. The
            // empty check above keeps this from dividing by zero.
            var avgAmount = items.Sum(x => x.Amount) / items.Count;

            foreach(var item in items)
            {
              item.Amount = avgAmount;
            }
        }

        private void btnFetchSubstituteCandidates_Click(object sender, RoutedEventArgs e)
        {
            var current = viewModel.CurrentRow;
            if (current == null)
            {
                return;
            }

            using var dbLayer = workPlanDbSource.CreateWorkPlanDb();
            dbLayer.Open();

            var row = dbLayer.GetRow(current.RowId);
            var orderRef = row.WorkPlan.OrderRef;
            var employeeRef = row.WorkPlan.EmployeeRef;

            // Deferred query over the current list; ToList below runs the filter before any
            // candidate is added, so the loop does not change what it reads.
            var existingEmployees = current.ToEmployees.Select(x => x.EmployeeRef);
            // Keeps links for the same order, leaving out the row's own employee and anyone
            // already listed.
            var candidates = dbLayer.UniT.WorkPlanSubstituteCandidateLinks
                                    .Where(x => x.OrderRef == orderRef
                                                && x.EmployeeRef != employeeRef
                                                && !existingEmployees.Contains(x.EmployeeRef)).ToList();

            foreach (var candidate in candidates)
            {
                // Marked IsNew, like rows added through the grid.
                var toemp = new ToEmployeeViewRow { EmployeeRef = candidate.EmployeeRef, IsNew = true };
                current.ToEmployees.Add(toemp);
            }
        }

        private void SaveGridSettings()
        {
          // Stores the grid's user settings as XML under "DetailGrid_Settings_" followed by the
          // current group mode.
          gsettings.Set(GSCategory, "DetailGrid_Settings_" + selection.GroupMode, DetailGrid.GetUserSettings().ToXmlString());
        }

        private void LoadGridSettings()
        {
          // A missing value, or one that deserializes to null, leaves the grid with its XAML
          // layout.
          var settingsStr = gsettings.Get(GSCategory, "DetailGrid_Settings_" + selection.GroupMode);
          if (settingsStr != null)
          {
            var settings = SerializeUtils.FromXmlString<Xceed.Wpf.DataGrid.Settings.SettingsRepository>(settingsStr);
            if (settings != null)
            {
              DetailGrid.LoadUserSettings(settings, Xceed.Wpf.DataGrid.Settings.UserSettings.All);
            }
          }
        }

        #region Public members
        public void RefreshData()
        {
            viewModel.Refresh();
        }

        public void SaveData()
        {
            viewModel.Save();
        }

        public IDetailTabViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                // A view model of another type becomes null here, and the DataContext with it.
                viewModel = value as RowDetailsViewModel;
                DataContext = viewModel;
            }
        }
        #endregion

        #region Grid Event Handling

        private void ToEmployeeSource_InitializingNewItem(object sender, DataGridItemEventArgs e)
        {
            var current = viewModel.CurrentRow;
            if (current == null) return;

            using var dbLayer = workPlanDbSource.CreateWorkPlanDb();
            dbLayer.Open();

            var rowId = current.RowId;

            var rulerow = dbLayer.GetRow(rowId);
            var sourcerule = dbLayer.GetSourceRule(rowId);

            // Amount still open on the row: the source rule amount minus the row's own amount, so
            // 100 and 40 leave 60.
            var amount = sourcerule.Amount - rulerow.Amount;

            var assignedAmount = current.ToEmployees.Count > 0 ? current.ToEmployees.Select(x => x.Amount).Sum() : 0;


            var item = e.Item as ToEmployeeViewRow;
            item.IsNew = true;
            // Subtracts what the listed employees already carry and never goes below zero: with 50
            // assigned the new row gets 10, with 70 it gets 0.
            item.Amount = Math.Max(amount - assignedAmount, 0.00m);
        }

        private void DetailGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (Keyboard.FocusedElement is UIElement element)
                {
                    // Return moves focus one step to the right; the event is not marked handled,
                    // so the grid still receives the key.
                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
                }
            }
        }
        #endregion

        private void RowDetailsView_OnInitialized(object sender, EventArgs e)
        {
          LoadGridSettings();
        }
    }
}
