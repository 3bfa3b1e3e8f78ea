/*
 * Lists, for each template, its budget with the latest end date together with the next period it
 * would be renewed for, and renews the rows the user ticks. Refresh builds the rows from all
 * budgets. Renew makes, validates and saves one new budget per selected row and writes each
 * outcome into the row's Status and Message. Rows are not rebuilt after renewing, so the results
 * stay visible until the next Refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Services;

namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    /// The latest budget of each template, with the next period it would be renewed for.
    /// </summary>
    public class RenewBudgetViewModel
    {
        private readonly IBudgetService budgetService;
        private readonly IBudgetTemplateService budgetTemplateService;
        private readonly IEndDateCalculationService endDateCalculationService;
        private readonly IStringProvider strings;

        public RenewBudgetViewModel(IBudgetService budgetService, IBudgetTemplateService budgetTemplateService, IEndDateCalculationService endDateCalculationService, IStringProvider strings)
        {
            this.budgetService = budgetService;
            this.budgetTemplateService = budgetTemplateService;
            this.endDateCalculationService = endDateCalculationService;
            this.strings = strings;
            RenewCommand = new DelegateCommand(_ => Renew());
        }

        public ObservableCollection<RenewBudgetRow> Rows { get; } = new ObservableCollection<RenewBudgetRow>();

        public ICommand RenewCommand { get; }

        public void Refresh()
        {
            Rows.Clear();
            // Only the budget ending last counts for each template, and the rows are listed by
            // that end date, earliest first.
            var latestBudgets = budgetService.GetAllBudgets()
                .GroupBy(b => b.TemplateId)
                .Select(byTemplate => byTemplate.OrderByDescending(b => b.EndDate).First())
                .OrderBy(b => b.EndDate);
            foreach (var budget in latestBudgets)
            {
                // The new budget starts the day after the old one ends; its end comes from the end
                // date service.
                var startDate = budget.EndDate.AddDays(1);
                Rows.Add(new RenewBudgetRow { Budget = budget, NewStartDate = startDate, NewEndDate = endDateCalculationService.CalculateEndDate(startDate) });
            }
        }

        /// <summary>
        /// Makes each selected row's next budget from its template; a row that fails keeps the reason.
        /// </summary>
        public void Renew()
        {
            // Rows already renewed are skipped, so pressing Renew again does not make a second
            // budget, while failed rows are tried again.
            foreach (var row in Rows.Where(r => r.IsSelected && r.Status != RenewalRowStatus.Renewed))
            {
                // Status is set before the work starts, and each row's failure is caught so the
                // remaining rows still run.
                row.Status = RenewalRowStatus.Renewing;
                try
                {
                    // A missing template fails the row with a localized message instead of a null
                    // reference.
                    var template = budgetTemplateService.GetBudgetTemplate(row.Budget.TemplateId)
                                   ?? throw new InvalidOperationException(strings.Get("workplan.budget.messages.template_missing"));
                    var budget = budgetTemplateService.GenerateBudgetFromTemplate(template, row.NewStartDate, row.NewEndDate);
                    var validation = budgetService.ValidateBudget(budget);
                    if (!validation.IsValid)
                        throw new InvalidOperationException(validation.Message);
                    budgetService.SaveBudget(budget);
                    row.Status = RenewalRowStatus.Renewed;
                    // A success clears the message left by an earlier failed attempt.
                    row.Message = null;
                }
                catch (Exception e)
                {
                    row.Status = RenewalRowStatus.Failed;
                    row.Message = e.Message;
                }
            }
        }
    }

    public class RenewBudgetRow : NotifyPropertyChangedBase
    {
        private bool isSelected;
        private RenewalRowStatus status;
        private string message;

        /// <summary>
        /// Budget and the dates are set once when the row is built and raise no notification; the
        /// other properties change while the grid shows them.
        /// </summary>
        public BudgetModel Budget { get; set; }
        public DateTime NewStartDate { get; set; }
        public DateTime NewEndDate { get; set; }
        public bool IsSelected { get => isSelected; set => Set(ref isSelected, value); }
        public RenewalRowStatus Status { get => status; set => Set(ref status, value); }
        public string Message { get => message; set => Set(ref message, value); }
    }
}
