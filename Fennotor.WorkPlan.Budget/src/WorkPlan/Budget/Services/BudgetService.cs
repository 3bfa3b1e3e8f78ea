/*
 * Reads, saves, adjusts, deletes and recalculates order budgets by mapping between Entity
 * Framework entities (an OrderBudget, its details and their adjustments) and the BudgetModel tree.
 * Each public operation opens its own context from the factory and disposes it before returning,
 * so the models it hands out are new objects built after the query has run. Saving first runs
 * CalculateDetailAmounts, so each detail's Amount equals its OriginalAmount plus the sum of its
 * adjustment changes; SaveBudgetAdjustments applies the same rule on the entity side.
 * RecalculateBudget reloads a budget, regenerates it from its template and returns the merged
 * model without saving it.
 */
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Validation;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;

namespace Fennotor.WorkPlan.Budget.Services
{
    public class BudgetService : IBudgetService
    {
        private readonly IFactory<UniTDbContext> uniTDbContextFactory;
        private readonly IUniLoginInfo uniLoginInfo;
        private readonly ValidationPipeline<BudgetModel> validationPipeline;
        private readonly IBudgetTemplateService _budgetTemplateService;

        public BudgetService(IFactory<UniTDbContext> uniTDbContextFactory, IUniLoginInfo uniLoginInfo, ValidationPipeline<BudgetModel> validationPipeline, IBudgetTemplateService budgetTemplateService)
        {
            this.uniTDbContextFactory = uniTDbContextFactory;
            this.uniLoginInfo = uniLoginInfo;
            this.validationPipeline = validationPipeline;
            _budgetTemplateService = budgetTemplateService;
        }

        public BudgetModel[] GetBudgets(System.Linq.Expressions.Expression<Func<OrderBudget, bool>> predicate)
        {
            using (var db = this.uniTDbContextFactory.Create())
            {
                // Both Includes load details and their adjustments eagerly, so the mapping can
                // still reach them after the context is disposed. The predicate runs in the
                // database query because it comes before ToList, so it must be something EF can
                // translate; the mapping to models runs in memory afterwards.
                return db.OrderBudgets.Include(t => t.Details).Include(t => t.Details.Select(d => d.Adjustments)).Where(predicate).ToList().Select(ToBudgetModel).ToArray();
            }
        }

        private static Models.BudgetDetailAdjustmentModel ToDetailAdjustmentModel(OrderBudgetDetailAdjustment adj)
        {
            return new Models.BudgetDetailAdjustmentModel
                   {
                       Id = adj.Id,
                       Comment = adj.Comment,
                       AmountChange = adj.AmountChange,
                       Signature = adj.Signature,
                       Created = adj.Created
                   };
        }

        private static Models.BudgetDetailModel ToDetailModel(OrderBudgetDetail bd)
        {
            return new Models.BudgetDetailModel
                   {
                       Id = bd.Id,
                       StartDate = bd.StartDate,
                       EndDate = bd.EndDate,
                       Amount = bd.Amount,
                       OriginalAmount = bd.OriginalAmount,
                       Adjustments = new ObservableCollection<Models.BudgetDetailAdjustmentModel>(bd.Adjustments.OrderBy(a => a.Created).Select(ToDetailAdjustmentModel))
                   };
        }

        private static BudgetModel ToBudgetModel(OrderBudget b)
        {
            return new BudgetModel
                   {
                       Id = b.Id,
                       TemplateId = b.OrderBudgetTemplateId,
                       Description = b.Description,
                       OrderRef = b.OrderRef,
                       BudgetType = b.BudgetTypeId,
                       StartDate = b.StartDate,
                       EndDate = b.EndDate,
                       Details = new ObservableCollection<Models.BudgetDetailModel>(b.Details.OrderBy(bd => bd.StartDate).Select(ToDetailModel))
                   };
        }

        public BudgetModel[] GetAllBudgets()
        {
            return GetBudgets(t => true);
        }

        public BudgetModel GetBudget(int id)
        {
            // Single throws when no budget has this id.
            return GetBudgets(t => t.Id == id).Single();
        }

        public void SaveBudget(BudgetModel model)
        {
            // Amounts are derived on the model before anything is written; for example,
            // OriginalAmount 1000 with adjustments of +50 and -20 stores Amount 1030.
            CalculateDetailAmounts(model);

            using (var db = this.uniTDbContextFactory.Create())
            {
                OrderBudget budget;
                // An Id of 0 marks a new budget. The template is assigned only here, so saving an
                // existing budget never changes its template.
                if (model.Id == 0)
                {
                    budget = new OrderBudget();
                    db.OrderBudgets.Add(budget);
                    budget.OrderBudgetTemplateId = model.TemplateId;
                }
                else
                {
                    budget = db.OrderBudgets.Where(ob => ob.Id == model.Id).Single();
                }
                
                budget.OrderRef = model.OrderRef;
                budget.BudgetTypeId = model.BudgetType;
                // A null description is stored as an empty string.
                budget.Description = model.Description ?? string.Empty;
                budget.StartDate = model.StartDate;
                budget.EndDate = model.EndDate;

                var currentDetailIds = model.Details.Select(d => d.Id).ToArray();
                // Stored details of this budget whose ids are absent from the model are deleted.
                // New detail models carry Id 0, which matches no stored row, so they do not
                // protect anything from removal.
                var removedDetails = db.OrderBudgetDetails.Where(btd => btd.OrderBudgetId == model.Id).Where(btd => !currentDetailIds.Contains(btd.Id)).ToArray();
                db.OrderBudgetDetails.RemoveRange(removedDetails);

                foreach (var detailModel in model.Details)
                {
                    OrderBudgetDetail orderBudgetDetail;
                    if (detailModel.Id == 0)
                    {
                        // Linking through the Budget navigation lets EF fill the foreign key on
                        // save, even when the budget itself is new and has no key yet.
                        orderBudgetDetail = new OrderBudgetDetail
                                            {
                                                Budget = budget
                                            };
                        db.OrderBudgetDetails.Add(orderBudgetDetail);
                    }
                    else
                    {
                        orderBudgetDetail = db.OrderBudgetDetails.Where(obd => obd.Id == detailModel.Id).Single();
                    }
                    orderBudgetDetail.OriginalAmount = detailModel.OriginalAmount;
                    orderBudgetDetail.Amount = detailModel.Amount;
                    orderBudgetDetail.StartDate = detailModel.StartDate;
                    orderBudgetDetail.EndDate = detailModel.EndDate;
                }

                // One SaveChanges commits the budget, the detail deletions, the inserts and the
                // updates together. After it returns, budget.Id holds the generated key, which is
                // copied back to the model.
                db.SaveChanges();
                model.Id = budget.Id;
            }
        }


        public void SaveBudgetAdjustments(BudgetModel model)
        {
            using (var db = this.uniTDbContextFactory.Create())
            {
                // Only the details reported by GetChanges are visited, and for each of them only
                // the adjustments that GetChanges reports.
                foreach (var detailModel in model.Details.GetChanges())
                {
                    var orderBudgetDetail = db.OrderBudgetDetails.Where(bd => bd.Id == detailModel.Id).Single();

                    foreach (var adjustmentModel in detailModel.Adjustments.GetChanges())
                    {

                        OrderBudgetDetailAdjustment adjustment;
                        if (adjustmentModel.Id == 0)
                        {
                            // The signature is set from the logged-in user only when the
                            // adjustment is created, so editing an adjustment keeps its original
                            // signer.
                            adjustment = new OrderBudgetDetailAdjustment { Detail = orderBudgetDetail, Signature = this.uniLoginInfo.UserName };
                            db.OrderBudgetDetailAdjustments.Add(adjustment);
                        }
                        else
                        {
                            adjustment = db.OrderBudgetDetailAdjustments.Where(bda => bda.Id == adjustmentModel.Id).Single();
                        }

                        adjustment.Comment = adjustmentModel.Comment;
                        adjustment.AmountChange = adjustmentModel.AmountChange;

                        // The entity's Amount is rebuilt from OriginalAmount plus the sum of its
                        // Adjustments; for example, 500 with changes of +100 and -30 gives 570.
                        orderBudgetDetail.Amount = orderBudgetDetail.OriginalAmount + orderBudgetDetail.Adjustments.Sum(a => a.AmountChange);

                        // Saving once per adjustment makes the generated Id and the stored
                        // Signature and Created available, so they can be copied back to the
                        // models below.
                        db.SaveChanges();

                        detailModel.Amount = orderBudgetDetail.Amount;
                        adjustmentModel.Id = adjustment.Id;
                        adjustmentModel.Signature = adjustment.Signature;
                        adjustmentModel.Created = adjustment.Created;
                    }
                }
            }
        }

        public void DeleteBudget(int id)
        {
            using (var db = this.uniTDbContextFactory.Create())
            {
                var budget = db.OrderBudgets.Where(b => b.Id == id).Single();
                db.OrderBudgets.Remove(budget);
                db.SaveChanges();
            }
        }

        public ValidationResult ValidateBudget(BudgetModel model)
        {
            return this.validationPipeline.Validate(model);
        }

        private void CalculateDetailAmounts(BudgetModel model)
        {
            foreach (var detail in model.Details)
            {
                // A detail whose Adjustments collection is null counts as having a total change of
                // 0.
                detail.Amount = detail.OriginalAmount + (detail.Adjustments?.Sum(a => a.AmountChange) ?? 0);
            }
        }

        public BudgetModel RecalculateBudget(int budgetId)
        {
            var currentBudget = GetBudget(budgetId);
            // The template is looked up by the budget's TemplateId. A null result throws before
            // any generation takes place.
            var currentBudgetTemplate = _budgetTemplateService.GetBudgetTemplate(currentBudget.TemplateId);
            if (currentBudgetTemplate == null)
            {
                throw new Exception($"Error retrieving budget template for budget {currentBudget.Id}!");
            }
            // The fresh budget is generated over the current budget's own start and end dates so
            // that its periods can be compared with the stored ones.
            var newBudget = _budgetTemplateService.GenerateBudgetFromTemplate(
                currentBudgetTemplate, 
                currentBudget.StartDate, 
                currentBudget.EndDate);
            var currentDetails = currentBudget.Details.OrderBy(d => d.StartDate);
            var newDetails = newBudget.Details.OrderBy(d => d.StartDate);
            // Zip pairs periods in StartDate order and stops at the end of the shorter sequence.
            // It is deferred, so the date check and the OriginalAmount overwrite only run when the
            // ObservableCollection below enumerates it.
            var mergedDetails = currentDetails.Zip(newDetails, 
                (detail, newDetail) =>
                {
                    if (detail.StartDate != newDetail.StartDate || detail.EndDate != newDetail.EndDate)
                    {
                        throw new Exception("Period dates do not match the current budget! Cannot recalculate!");
                    }
                    // Only OriginalAmount is taken from the template. Ids, dates and adjustments
                    // of the existing detail are kept.
                    detail.OriginalAmount = newDetail.OriginalAmount;
                    return detail;
                });
            currentBudget.EndDate = newBudget.EndDate;
            currentBudget.Details = new ObservableCollection<BudgetDetailModel>(mergedDetails);
            // Amounts are recomputed on the merged model. Nothing is persisted here; the returned
            // model has to be passed to SaveBudget to store it.
            CalculateDetailAmounts(currentBudget);
            return currentBudget;
        }
    }
}
