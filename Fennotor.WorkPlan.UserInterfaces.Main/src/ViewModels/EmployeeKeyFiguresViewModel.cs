/*
 * Builds a read-only tab of planned hours per employee for the selected week. Refresh first
 * collects the distinct employees of the plans that pass the selection's group and week filters.
 * It then sums, in one grouped query, those employees' row amounts in the seven days from
 * WeekStart. Finally it turns each sum into monthly hours and a percentage of a full position,
 * using factors read from settings. HasChanges and Save do nothing, because nothing on this tab is
 * edited.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection.Filters;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// For each employee of the plans shown, the hours planned for him in the selected week over
    /// all his plans (absence not counted), per month (times workplan.month_factor) and as a share
    /// of a full position (per month over workplan.hours_per_month).
    /// </summary>
    public class EmployeeKeyFiguresViewModel : ViewModelBase, IDetailTabViewModel
    {
        private readonly ISelection selection;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly ISettingsRepository settings;
        private readonly IStringProvider strings;
        private ObservableCollection<EmployeeKeyFigures> rows = new ObservableCollection<EmployeeKeyFigures>();

        public EmployeeKeyFiguresViewModel(ISelection selection, IWorkPlanDbSource workPlanDbSource, ISettingsRepository settings, IStringProvider strings)
        {
            this.selection = selection;
            this.workPlanDbSource = workPlanDbSource;
            this.settings = settings;
            this.strings = strings;
        }

        public ObservableCollection<EmployeeKeyFigures> Rows
        {
            get { return rows; }
            private set { Set(ref rows, value); }
        }

        public int OrderPriority => 50;

        public string HeaderText => strings.Get("workplan.employee_key_figures.tab_header");

        public bool HasChanges()
        {
            return false;
        }

        public void Refresh()
        {
            // The same defaults as the week view's factors.
            var monthFactor = settings.Get("workplan.month_factor").TryTo(4.3333m);
            var hoursPerMonth = settings.Get("workplan.hours_per_month").TryTo(162.5m);
            var weekStart = selection.WeekStart();
            // The week spans seven days, from weekStart through weekStart plus 6, with both ends
            // included.
            var weekEnd = weekStart.AddDays(6);

            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                // Plans without an employee (EmployeeRef 0) are skipped, and employees are sorted
                // by number.
                var employees = db.UniT.WorkPlans.Where(selection.ForGroup()).Where(selection.ActiveInWeek())
                    .Where(wp => wp.EmployeeRef != 0).Select(wp => wp.EmployeeRef).Distinct().OrderBy(e => e).ToList();
                // The sum covers all of each employee's non-absence rows in the week, not only
                // those on the plans that passed the filter.
                var perWeek = db.UniT.WorkPlanRows
                    .Where(row => row.Date >= weekStart && row.Date <= weekEnd && employees.Contains(row.WorkPlan.EmployeeRef)
                                  && row.WorkPlan.Type != (int)WorkPlanRegType.Absence)
                    .GroupBy(row => row.WorkPlan.EmployeeRef)
                    .Select(byEmployee => new { EmployeeRef = byEmployee.Key, Hours = byEmployee.Sum(row => row.Amount) })
                    .ToDictionary(figure => figure.EmployeeRef, figure => figure.Hours);

                Rows = new ObservableCollection<EmployeeKeyFigures>(employees.Select(employeeRef =>
                {
                    decimal hours;
                    // An employee with no rows in the week is missing from the dictionary, and
                    // TryGetValue then leaves hours at 0.
                    perWeek.TryGetValue(employeeRef, out hours);
                    return new EmployeeKeyFigures
                    {
                        EmployeeRef = employeeRef,
                        PerWeek = hours,
                        PerMonth = hours * monthFactor,
                        PercentPosition = hoursPerMonth == 0 ? 0 : hours * monthFactor / hoursPerMonth * 100
                    };
                }));
            }
        }

        public void Save()
        {
            // Nothing here is editable.
        }

        public class EmployeeKeyFigures
        {
            public int EmployeeRef { get; set; }
            public decimal PerWeek { get; set; }
            public decimal PerMonth { get; set; }
            public decimal PercentPosition { get; set; }
        }
    }
}
