/*
 * Reads, writes and deletes budget templates with their amount lines, and turns a template into a
 * budget. Each database method opens and disposes its own UniT context, so no entity outlives a
 * call and the returned models hold plain values. GenerateBudgetFromTemplate works only on the
 * model and touches no database; saving its result is left to the caller. The template view model
 * validates through ValidateBudgetTemplate before it calls SaveBudgetTemplate, which needs a
 * budget type to be set.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Validation;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget;

namespace Fennotor.WorkPlan.Budget.Services
{
    public class BudgetTemplateService : IBudgetTemplateService
    {
        private readonly IFactory<UniTDbContext> uniTDbContextFactory;
        private readonly IBudgetTypeService budgetTypeService;
        private readonly ValidationPipeline<BudgetTemplateModel> validationPipeline;

        public BudgetTemplateService(IFactory<UniTDbContext> uniTDbContextFactory, IBudgetTypeService budgetTypeService, ValidationPipeline<BudgetTemplateModel> validationPipeline)
        {
            this.uniTDbContextFactory = uniTDbContextFactory;
            this.budgetTypeService = budgetTypeService;
            this.validationPipeline = validationPipeline;
        }

        /// <summary>
        /// Null when no template has this id.
        /// </summary>
        public BudgetTemplateModel GetBudgetTemplate(int id)
        {
            using (var db = uniTDbContextFactory.Create())
            {
                // Include loads the lines in the same query, because the context is disposed
                // before the model is built.
                var template = db.OrderBudgetTemplates.Include(t => t.Details).Where(t => t.Id == id).SingleOrDefault();
                if (template == null)
                    return null;
                // An id missing from the type table still gives a type with that id and no name.
                // Lines come back ordered by Id, with the stored ints cast back to the enums.
                return new BudgetTemplateModel
                {
                    Id = template.Id,
                    Description = template.Description,
                    OrderRef = template.OrderRef,
                    BudgetType = budgetTypeService.GetBudgetType(template.BudgetTypeId) ?? new BudgetTypeModel { Id = template.BudgetTypeId },
                    DistributionKey = (DistributionKey)template.DistributionKey,
                    Details = new ObservableCollection<BudgetTemplateDetailModel>(template.Details.OrderBy(d => d.Id).Select(d => new BudgetTemplateDetailModel
                    {
                        Id = d.Id,
                        DistributionMode = (DistributionMode)d.DistributionMode,
                        Amount = d.Amount,
                        Monday = d.Monday,
                        Tuesday = d.Tuesday,
                        Wednesday = d.Wednesday,
                        Thursday = d.Thursday,
                        Friday = d.Friday,
                        Saturday = d.Saturday,
                        Sunday = d.Sunday,
                        WeekdaysIntervalMode = (WeekdaysIntervalMode)d.WeekdaysIntervalMode
                    }))
                };
            }
        }

        /// <summary>
        /// Inserts (Id 0) or updates the template with its amount lines, removes the lines that are
        /// gone, and writes the new Ids back into the model.
        /// </summary>
        public void SaveBudgetTemplate(BudgetTemplateModel model)
        {
            using (var db = uniTDbContextFactory.Create())
            {
                OrderBudgetTemplate template;
                // Id 0 marks a template that was never saved. Any other id must exist, because
                // Single throws otherwise.
                if (model.Id == 0)
                {
                    template = new OrderBudgetTemplate();
                    db.OrderBudgetTemplates.Add(template);
                }
                else
                {
                    template = db.OrderBudgetTemplates.Where(t => t.Id == model.Id).Single();
                }

                // A missing description is stored as an empty string.
                template.Description = model.Description ?? string.Empty;
                template.OrderRef = model.OrderRef;
                template.BudgetTypeId = model.BudgetType.Id;
                template.DistributionKey = (int)model.DistributionKey;

                var currentDetailIds = model.Details.Select(d => d.Id).ToArray();
                // Stored lines of this template whose Id no longer appears in the model were
                // removed by the user, so they are deleted. New lines have Id 0 and match no
                // stored row.
                db.OrderBudgetTemplateDetails.RemoveRange(db.OrderBudgetTemplateDetails.Where(d => d.OrderBudgetTemplateId == model.Id && !currentDetailIds.Contains(d.Id)).ToArray());

                // ToList runs the lambda at once, so every line is added or changed before
                // SaveChanges. Left lazy, it would only run in the loop after saving, and no line
                // change would reach the database. Each model stays paired with its entity so the
                // key can be copied back.
                var savedDetails = model.Details.Select(detailModel =>
                {
                    // A new line is linked through its Template navigation, not an id, so it can
                    // attach to a new template whose Id is only known after SaveChanges.
                    var detail = detailModel.Id == 0
                        ? db.OrderBudgetTemplateDetails.Add(new OrderBudgetTemplateDetail { Template = template })
                        : db.OrderBudgetTemplateDetails.Where(d => d.Id == detailModel.Id).Single();
                    detail.DistributionMode = (int)detailModel.DistributionMode;
                    detail.Amount = detailModel.Amount;
                    detail.Monday = detailModel.Monday;
                    detail.Tuesday = detailModel.Tuesday;
                    detail.Wednesday = detailModel.Wednesday;
                    detail.Thursday = detailModel.Thursday;
                    detail.Friday = detailModel.Friday;
                    detail.Saturday = detailModel.Saturday;
                    detail.Sunday = detailModel.Sunday;
                    detail.WeekdaysIntervalMode = (int)detailModel.WeekdaysIntervalMode;
                    return new { detailModel, detail };
                }).ToList();

                db.SaveChanges();

                // Keys are read only after SaveChanges, once new rows have been given theirs. A
                // second save of the same model therefore updates instead of inserting.
                model.Id = template.Id;
                foreach (var saved in savedDetails)
                    saved.detailModel.Id = saved.detail.Id;
            }
        }

        public void DeleteBudgetTemplate(int id)
        {
            using (var db = uniTDbContextFactory.Create())
            {
                // Single throws when no template has this id.
                db.OrderBudgetTemplates.Remove(db.OrderBudgetTemplates.Where(t => t.Id == id).Single());
                db.SaveChanges();
            }
        }

        /// <summary>
        /// The end date of the latest budget made from the template; null before the first.
        /// </summary>
        public DateTime? GetLastGeneratedBudgetDate(int templateId)
        {
            using (var db = uniTDbContextFactory.Create())
            {
                // The cast to DateTime? makes Max return null for a template with no budgets,
                // instead of throwing.
                return db.OrderBudgets.Where(b => b.OrderBudgetTemplateId == templateId).Max(b => (DateTime?)b.EndDate);
            }
        }

        /// <summary>
        /// One period per week (Monday to Sunday), month or year of the distribution key, cut to the
        /// given dates. A period's amount is the sum of the template's lines: a fixed line gives its
        /// amount for a whole period and a share by days for a cut one; a weekday line gives its
        /// amount for each chosen weekday in the period.
        /// </summary>
        public BudgetModel GenerateBudgetFromTemplate(BudgetTemplateModel template, DateTime fromDate, DateTime toDate)
        {
            var budget = new BudgetModel
            {
                TemplateId = template.Id,
                Description = template.Description,
                OrderRef = template.OrderRef,
                BudgetType = template.BudgetType.Id,
                StartDate = fromDate.Date,
                EndDate = toDate.Date
            };

            DateTime nextPeriodStart;
            // periodStart starts at the period holding the budget's first day and steps one week,
            // month or year at a time until it passes the end date.
            for (var periodStart = GetPeriodStart(budget.StartDate, template.DistributionKey); periodStart <= budget.EndDate; periodStart = nextPeriodStart)
            {
                nextPeriodStart = template.DistributionKey == DistributionKey.Week ? periodStart.AddDays(7)
                    : template.DistributionKey == DistributionKey.Month ? periodStart.AddMonths(1)
                    : periodStart.AddYears(1);
                // start and end cut the period to the budget, because the first period can begin
                // before fromDate and the last can run past toDate.
                var start = periodStart < budget.StartDate ? budget.StartDate : periodStart;
                var end = nextPeriodStart <= budget.EndDate ? nextPeriodStart.AddDays(-1) : budget.EndDate;
                // This is the length of the whole, uncut period: 7 days, the month's 28 to 31, or
                // the year's 365 or 366.
                var periodDays = (nextPeriodStart - periodStart).Days;

                // Example with the Month key and fromDate on the 15th of a 31-day month:
                // periodStart is the 1st, periodDays is 31, and start to end covers 17 days, so a
                // fixed line of 310 gives 310 * 17 / 31 = 170. A weekday line of 50 with Monday
                // and Wednesday over a full week gives 100, and weekday amounts are not rounded.
                var amount = template.Details.Sum(detail => detail.DistributionMode == DistributionMode.Fixed
                    ? Math.Round(detail.Amount * ((end - start).Days + 1) / periodDays, 2)
                    : detail.Amount * Enumerable.Range(0, (end - start).Days + 1).Count(day => IsChosenDay(detail, start.AddDays(day))));

                budget.Details.Add(new BudgetDetailModel { StartDate = start, EndDate = end, OriginalAmount = amount, Amount = amount });
            }

            return budget;
        }

        public ValidationResult ValidateBudgetTemplate(BudgetTemplateModel model)
        {
            return validationPipeline.Validate(model);
        }

        /// <summary>
        /// Any key other than Week or Month is treated as a year, which matches the year step taken
        /// in GenerateBudgetFromTemplate.
        /// </summary>
        private static DateTime GetPeriodStart(DateTime date, DistributionKey distributionKey)
        {
            switch (distributionKey)
            {
                case DistributionKey.Week:
                    return date.DateByDayOfWeek(DayOfWeek.Monday);
                case DistributionKey.Month:
                    return new DateTime(date.Year, date.Month, 1);
                default:
                    return new DateTime(date.Year, 1, 1);
            }
        }

        private static bool IsChosenDay(BudgetTemplateDetailModel detail, DateTime date)
        {
            // The odd and even modes drop days whose week number has the other parity; any other
            // mode keeps every week.
            var weekNumber = date.GetWeekNumber();
            if (detail.WeekdaysIntervalMode == WeekdaysIntervalMode.OddWeekNumbers && weekNumber % 2 == 0
                || detail.WeekdaysIntervalMode == WeekdaysIntervalMode.EvenWeekNumbers && weekNumber % 2 == 1)
                return false;
            // The flags are listed Sunday first because DayOfWeek numbers Sunday as 0 and Saturday
            // as 6.
            return new[] { detail.Sunday, detail.Monday, detail.Tuesday, detail.Wednesday, detail.Thursday, detail.Friday, detail.Saturday }[(int)date.DayOfWeek];
        }
    }
}
