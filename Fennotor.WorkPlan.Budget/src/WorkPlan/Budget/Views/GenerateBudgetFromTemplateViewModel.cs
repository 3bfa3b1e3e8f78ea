using System;
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Services;
using Fennotor.WorkPlan.Budget.Validation;

namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    /// The wizard's dates, the budget generated from them for the preview, and its saving.
    /// </summary>
    public class GenerateBudgetFromTemplateViewModel : NotifyPropertyChangedBase
    {
        private readonly IBudgetTemplateService budgetTemplateService;
        private readonly IBudgetService budgetService;
        private readonly IEndDateCalculationService endDateCalculationService;

        private BudgetTemplateModel template;
        private DateTime fromDate;
        private DateTime toDate;
        private BudgetModel generatedBudget;
        private ValidationResult validationResult;

        public GenerateBudgetFromTemplateViewModel(IBudgetTemplateService budgetTemplateService, IBudgetService budgetService, IEndDateCalculationService endDateCalculationService)
        {
            this.budgetTemplateService = budgetTemplateService;
            this.budgetService = budgetService;
            this.endDateCalculationService = endDateCalculationService;
        }

        public int BudgetTemplateId { get; set; }

        public BudgetTemplateModel Template { get => template; private set => Set(ref template, value); }

        /// <summary>
        /// Setting the start also sets the end the end date rules give.
        /// </summary>
        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                Set(ref fromDate, value);
                ToDate = endDateCalculationService.CalculateEndDate(value);
            }
        }

        public DateTime ToDate { get => toDate; set => Set(ref toDate, value); }
        public BudgetModel GeneratedBudget { get => generatedBudget; private set => Set(ref generatedBudget, value); }
        public ValidationResult ValidationResult { get => validationResult; private set => Set(ref validationResult, value); }

        /// <summary>
        /// Loads the template; the budget starts the day after the template's latest budget ends, or
        /// today for its first.
        /// </summary>
        public void Refresh()
        {
            Template = budgetTemplateService.GetBudgetTemplate(BudgetTemplateId);
            FromDate = budgetTemplateService.GetLastGeneratedBudgetDate(BudgetTemplateId)?.AddDays(1) ?? DateTime.Today;
        }

        public void Generate()
        {
            GeneratedBudget = budgetTemplateService.GenerateBudgetFromTemplate(Template, FromDate, ToDate);
            ValidationResult = budgetService.ValidateBudget(GeneratedBudget);
        }

        public void Save()
        {
            budgetService.SaveBudget(GeneratedBudget);
        }
    }
}
