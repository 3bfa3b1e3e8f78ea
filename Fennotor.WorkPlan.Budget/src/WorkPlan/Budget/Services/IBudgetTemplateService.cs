/*
 * Contract for loading, saving, deleting and validating budget templates and for generating a
 * budget for a date range. The last generated budget date is nullable, so a template may have
 * none.
 */
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Validation;
using System;

namespace Fennotor.WorkPlan.Budget.Services
{
    public interface IBudgetTemplateService
    {
        BudgetTemplateModel GetBudgetTemplate(int id);
        void SaveBudgetTemplate(BudgetTemplateModel model);
        void DeleteBudgetTemplate(int id);
        DateTime? GetLastGeneratedBudgetDate(int templateId);
        BudgetModel GenerateBudgetFromTemplate(BudgetTemplateModel template, DateTime fromDate, DateTime toDate);
        ValidationResult ValidateBudgetTemplate(BudgetTemplateModel model);
    }
}
