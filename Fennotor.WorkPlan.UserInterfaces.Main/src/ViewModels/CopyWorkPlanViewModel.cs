/*
 * Copies chosen rule and single plans from one source employee to a list of target employees.
 * Setting EmployeeNo queries the database for that employee's unfinished plans and replaces Plans.
 * The user then checks rows in Plans and adds targets one at a time through AddEmployeeNo. Finish
 * creates one copier per pair of checked plan and target employee, changes only the employee on
 * each copy, and counts the copies in PlansCopied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Main.Services;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// Copies the checked rule and single plans of one employee to each of the chosen employees.
    /// </summary>
    public class CopyWorkPlanViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly IWorkPlanCopyService copyService;
        /// <summary>
        /// The source employee; Finish also uses it to drop that employee from the targets.
        /// </summary>
        private int employeeNo;
        private int addEmployeeNo;
        private IList<PlanRow> plans = new List<PlanRow>();

        public CopyWorkPlanViewModel(IConnectionFactory connectionFactory, IWorkPlanCopyService copyService)
        {
            this.connectionFactory = connectionFactory;
            this.copyService = copyService;
        }

        /// <summary>
        /// Setting it lists the employee's plans that have not ended.
        /// </summary>
        public int EmployeeNo
        {
            get { return employeeNo; }
            set
            {
                Set(ref employeeNo, value);
                // Plans reloads on every set, even when the value is unchanged, so all IsSelected
                // checks are lost. The cut-off is today, so plans that ended before today are not
                // listed.
                Plans = LoadPlans(connectionFactory, value, DateTime.Today);
            }
        }

        public IList<PlanRow> Plans
        {
            get { return plans; }
            private set { Set(ref plans, value); }
        }

        public ObservableCollection<ToEmployeeRow> ToEmployees { get; } = new ObservableCollection<ToEmployeeRow>();

        /// <summary>
        /// Picking an employee adds it to ToEmployees once.
        /// </summary>
        public int AddEmployeeNo
        {
            get { return addEmployeeNo; }
            set
            {
                // Zero, negative numbers and employees already in the list are ignored.
                if (value > 0 && ToEmployees.All(e => e.EmployeeRef != value))
                    ToEmployees.Add(new ToEmployeeRow { EmployeeRef = value });
                // The property is always reset to 0, so it reads back as 0 after every set and
                // works as a one-shot input. This also lets the same number be picked again later.
                Set(ref addEmployeeNo, 0);
            }
        }

        /// <summary>
        /// PlansCopied is never reset, so it adds up over repeated Finish calls on the same
        /// instance.
        /// </summary>
        public int PlansCopied { get; private set; }

        /// <summary>
        /// The copies keep everything but the employee; the source employee gets no copy.
        /// </summary>
        public void Finish()
        {
            // The target list is cleaned first. For example, targets 5, 7, 5 and 0 with EmployeeNo
            // 7 give only [5].
            var toEmployees = ToEmployees.Select(e => e.EmployeeRef).Where(e => e > 0 && e != EmployeeNo).Distinct().ToList();
            foreach (var plan in Plans.Where(p => p.IsSelected))
            {
                foreach (var employeeRef in toEmployees)
                {
                    // A new copier is made and disposed for every plan and target pair. For
                    // example, 2 checked plans and 3 targets make 6 copies and raise PlansCopied
                    // by 6.
                    using (var copier = copyService.GetCopier(plan.Id))
                    {
                        // The action sets only EmployeeRef on the copy. The foreach variable is
                        // new in each iteration, so every lambda captures its own employee.
                        copier.WorkPlanAction = wp => wp.EmployeeRef = employeeRef;
                        copier.Copy();
                        PlansCopied++;
                    }
                }
            }
        }

        /// <summary>
        /// The employee's rule (1) and single (4) plans that end on or after the given date.
        /// </summary>
        internal static IList<PlanRow> LoadPlans(IConnectionFactory connectionFactory, int employeeRef, DateTime endingFrom)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // EndDate >= @EndingFrom keeps plans that end on the given day. Passing
                // endingFrom.Date removes any time part, and the rows come back ordered by
                // StartDate.
                return connection.Query<PlanRow>(@"SELECT Id, [Type], OrderRef, HourActivityRef, Description, StartDate, EndDate
FROM t.[WorkPlan].[WorkPlans] WHERE EmployeeRef = @EmployeeRef AND [Type] IN (1, 4) AND EndDate >= @EndingFrom ORDER BY StartDate;",
                    new { EmployeeRef = employeeRef, EndingFrom = endingFrom.Date }).ToList();
            }
        }

        public class PlanRow : ViewModelBase
        {
            private bool isSelected;

            public int Id { get; set; }
            public int Type { get; set; }
            public int OrderRef { get; set; }
            public int HourActivityRef { get; set; }
            public string Description { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }

            public bool IsSelected
            {
                get { return isSelected; }
                set { Set(ref isSelected, value); }
            }
        }

        public class ToEmployeeRow
        {
            public int EmployeeRef { get; set; }
        }
    }
}
