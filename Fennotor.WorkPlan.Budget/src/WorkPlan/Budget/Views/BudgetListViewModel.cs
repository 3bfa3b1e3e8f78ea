/*
 * Backs the budget window. It loads all budgets, tracks the selected budget and period, and runs
 * the commands that create templates, edit, generate from a template, recalculate, delete and
 * adjust budgets. Every command that changes stored data goes through Run, which turns a failure
 * into an error popup and then reloads, so the list shows what was stored. A selection survives a
 * reload by id, because Refresh replaces every budget object. Adding an adjustment is the only
 * edit saved in place, without a reload.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Services;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UI.Services;

namespace Fennotor.WorkPlan.Budget.Views
{
    /// <summary>
    /// All budgets, the selected budget's periods and the selected period's adjustments.
    /// </summary>
    public class BudgetListViewModel : NotifyPropertyChangedBase
    {
        private readonly IBudgetService budgetService;
        private readonly IBudgetTemplateService budgetTemplateService;
        private readonly IViewFactory<IBudgetTemplateView> budgetTemplateViewFactory;
        private readonly IViewFactory<IGenerateBudgetFromTemplateView> generateBudgetViewFactory;
        private readonly IPopupMessageService popupMessageService;
        private readonly IConfirmDeleteService confirmDeleteService;
        private readonly IStringProvider strings;

        private BudgetModel[] budgets;
        private BudgetModel selectedBudget;
        private BudgetDetailModel selectedDetail;
        private decimal newAdjustmentAmount;
        private string newAdjustmentComment;
        private bool isGroupByVisible;
        private bool isFilterRowVisible;

        public BudgetListViewModel(IBudgetService budgetService, IBudgetTemplateService budgetTemplateService,
            IViewFactory<IBudgetTemplateView> budgetTemplateViewFactory, IViewFactory<IGenerateBudgetFromTemplateView> generateBudgetViewFactory,
            IPopupMessageService popupMessageService, IConfirmDeleteService confirmDeleteService, IStringProvider strings)
        {
            this.budgetService = budgetService;
            this.budgetTemplateService = budgetTemplateService;
            this.budgetTemplateViewFactory = budgetTemplateViewFactory;
            this.generateBudgetViewFactory = generateBudgetViewFactory;
            this.popupMessageService = popupMessageService;
            this.confirmDeleteService = confirmDeleteService;
            this.strings = strings;

            // Commands tied to a budget are disabled without a selection, so their bodies use
            // SelectedBudget without a null check.
            Func<object, bool> hasBudget = _ => SelectedBudget != null;
            // Id 0 opens the template editor on a new template.
            NewTemplateCommand = new DelegateCommand(_ => Run(() => budgetTemplateViewFactory.CreateView().ShowView(0)));
            EditBudgetCommand = new DelegateCommand(_ => EditBudget(), hasBudget);
            GenerateBudgetCommand = new DelegateCommand(_ => Run(() => generateBudgetViewFactory.CreateView().ShowView(SelectedBudget.TemplateId)), hasBudget);
            RecalculateBudgetCommand = new DelegateCommand(_ => Run(() => Recalculate(SelectedBudget.Id)), hasBudget);
            DeleteBudgetCommand = new DelegateCommand(_ => DeleteBudget(), hasBudget);
            AddAdjustmentCommand = new DelegateCommand(_ => AddAdjustment(), _ => SelectedDetail != null);
            RefreshCommand = new DelegateCommand(_ => Refresh());
        }

        public ICommand NewTemplateCommand { get; }
        public ICommand EditBudgetCommand { get; }
        public ICommand GenerateBudgetCommand { get; }
        public ICommand RecalculateBudgetCommand { get; }
        public ICommand DeleteBudgetCommand { get; }
        public ICommand AddAdjustmentCommand { get; }
        public ICommand RefreshCommand { get; }

        public BudgetModel[] Budgets { get => budgets; private set => Set(ref budgets, value); }

        public BudgetModel SelectedBudget
        {
            get => selectedBudget;
            set
            {
                Set(ref selectedBudget, value);
                // The period selection is cleared on every set, even when the same budget is set
                // again, because a period belongs to one budget.
                SelectedDetail = null;
            }
        }

        public BudgetDetailModel SelectedDetail { get => selectedDetail; set => Set(ref selectedDetail, value); }
        public decimal NewAdjustmentAmount { get => newAdjustmentAmount; set => Set(ref newAdjustmentAmount, value); }
        public string NewAdjustmentComment { get => newAdjustmentComment; set => Set(ref newAdjustmentComment, value); }
        public bool IsGroupByVisible { get => isGroupByVisible; set => Set(ref isGroupByVisible, value); }
        public bool IsFilterRowVisible { get => isFilterRowVisible; set => Set(ref isFilterRowVisible, value); }

        /// <summary>
        /// Reloads the budgets and selects again the budget that was selected.
        /// </summary>
        public void Refresh()
        {
            // The id is taken before reloading because new objects replace the old ones. With no
            // selection, or when the budget is gone, nothing is selected afterwards.
            var selectedId = SelectedBudget?.Id;
            Budgets = budgetService.GetAllBudgets();
            foreach (var budget in Budgets)
            {
                // The loaded periods and adjustments are accepted as they are, so only what the
                // user adds later counts as changed.
                budget.Details.AcceptChanges();
                foreach (var detail in budget.Details)
                    detail.Adjustments.AcceptChanges();
            }
            SelectedBudget = Budgets.FirstOrDefault(b => b.Id == selectedId);
        }

        /// <summary>
        /// Edits the selected budget's template and, once it is saved, recalculates the budget from it.
        /// </summary>
        private void EditBudget()
        {
            // The list calls this on double-click and Enter, with or without a selection.
            if (SelectedBudget == null)
                return;
            // The local keeps the budget whose template is edited, because the reload in Run
            // replaces SelectedBudget.
            var budget = SelectedBudget;
            Run(() =>
            {
                // ShowView returns true when OK saved the template; a cancelled dialog leaves the
                // budget as it is.
                if (budgetTemplateViewFactory.CreateView().ShowView(budget.TemplateId))
                    Recalculate(budget.Id);
            });
        }

        private void Recalculate(int budgetId)
        {
            // The recalculated budget is validated before saving. An invalid one throws, so Run
            // shows the message and nothing is written.
            var budget = budgetService.RecalculateBudget(budgetId);
            var validation = budgetService.ValidateBudget(budget);
            if (!validation.IsValid)
                throw new InvalidOperationException(validation.Message);
            budgetService.SaveBudget(budget);
        }

        /// <summary>
        /// A template left without budgets goes with its last budget.
        /// </summary>
        private void DeleteBudget()
        {
            var budget = SelectedBudget;
            // Nothing is deleted unless the user confirms.
            if (!confirmDeleteService.ConfirmDeleteItem("Budget", budget.Id, strings.Get("workplan.budget.messages.confirm_delete"), strings.Get("workplan.workplan.messages.caption_confirm_delete")))
                return;
            Run(() =>
            {
                budgetService.DeleteBudget(budget.Id);
                // The budget is deleted first, so if it was the template's last budget the
                // template has no last date and is deleted too.
                if (budgetTemplateService.GetLastGeneratedBudgetDate(budget.TemplateId) == null)
                    budgetTemplateService.DeleteBudgetTemplate(budget.TemplateId);
            });
        }

        /// <summary>
        /// Adds the entered adjustment to the selected period and saves it; an adjustment that fails
        /// to save stays marked changed and is saved with the next.
        /// </summary>
        private void AddAdjustment()
        {
            var detail = SelectedDetail;
            // The new adjustment and its period are both marked changed so the save picks them up.
            detail.Adjustments.Add(new BudgetDetailAdjustmentModel { AmountChange = NewAdjustmentAmount, Comment = NewAdjustmentComment, IsChanged = true });
            detail.IsChanged = true;
            try
            {
                // The whole selected budget is passed. On success its marks are accepted and the
                // entry fields are cleared for the next adjustment.
                budgetService.SaveBudgetAdjustments(SelectedBudget);
                SelectedBudget.Details.AcceptChanges();
                detail.Adjustments.AcceptChanges();
                NewAdjustmentAmount = 0;
                NewAdjustmentComment = null;
            }
            catch (Exception e)
            {
                // On failure the entries stay filled, the marks stay set and no reload happens, so
                // the unsaved adjustment stays on screen.
                ShowError(e);
            }
        }

        /// <summary>
        /// Runs a job that changes budgets, shows its failure, and reloads the list either way.
        /// </summary>
        private void Run(Action job)
        {
            try
            {
                job();
            }
            catch (Exception e)
            {
                ShowError(e);
            }
            // Refresh runs after success and failure alike, so a job that failed halfway still
            // shows what was stored.
            Refresh();
        }

        private void ShowError(Exception e)
        {
            popupMessageService.PopupMessage(e.Message, strings.Get("workplan.common.captions.error"), PopupMessageType.Error);
        }
    }
}
