/*
 * Backs the template dialog, holding the template being edited, its selected amount line and the
 * last validation message. Lines are added and edited through a separate line dialog and only
 * change the in-memory template. Nothing reaches the database until Save, which validates first
 * and then writes the whole template with its lines. Load must run before the type properties are
 * read, because they read Template.
 */
using System.Windows.Input;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Budget.Injections;
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Services;
using Fennotor.WorkPlan.UI.Interfaces;
using Omu.ValueInjecter;

namespace Fennotor.WorkPlan.Budget.Views
{
    public class BudgetTemplateViewModel : NotifyPropertyChangedBase
    {
        private readonly IBudgetTemplateService budgetTemplateService;
        private readonly IBudgetTypeService budgetTypeService;
        private readonly IViewFactory<IBudgetTemplateDetailView> detailViewFactory;
        private readonly IViewFactory<IGenerateBudgetFromTemplateView> generateBudgetViewFactory;

        private BudgetTemplateModel template;
        private BudgetTemplateDetailModel selectedDetail;
        private string errorText;

        public BudgetTemplateViewModel(IBudgetTemplateService budgetTemplateService, IBudgetTypeService budgetTypeService,
            IViewFactory<IBudgetTemplateDetailView> detailViewFactory, IViewFactory<IGenerateBudgetFromTemplateView> generateBudgetViewFactory)
        {
            this.budgetTemplateService = budgetTemplateService;
            this.budgetTypeService = budgetTypeService;
            this.detailViewFactory = detailViewFactory;
            this.generateBudgetViewFactory = generateBudgetViewFactory;

            AddDetailCommand = new DelegateCommand(_ => AddDetail());
            EditDetailCommand = new DelegateCommand(_ => EditDetail(), _ => SelectedDetail != null);
            // Removing only drops the line from the model; the stored line is deleted when the
            // template is next saved.
            RemoveDetailCommand = new DelegateCommand(_ => Template.Details.Remove(SelectedDetail), _ => SelectedDetail != null);
            GenerateBudgetCommand = new DelegateCommand(_ =>
            {
                // The template is saved first so that a new one has an Id the generation dialog
                // can use. Invalid input opens nothing.
                if (Save())
                    generateBudgetViewFactory.CreateView().ShowView(Template.Id);
            });
        }

        public ICommand AddDetailCommand { get; }
        public ICommand EditDetailCommand { get; }
        public ICommand RemoveDetailCommand { get; }
        public ICommand GenerateBudgetCommand { get; }

        public BudgetTemplateModel Template { get => template; private set => Set(ref template, value); }

        /// <summary>
        /// Looks the type up; an id that the budget type table lacks is kept without a name.
        /// </summary>
        public int BudgetTypeId
        {
            get => Template.BudgetType?.Id ?? 0;
            set
            {
                Template.BudgetType = budgetTypeService.GetBudgetType(value) ?? new BudgetTypeModel { Id = value };
                // BudgetTypeName reads from Template.BudgetType, so it has to be raised by hand.
                OnPropertyChanged(nameof(BudgetTypeName));
            }
        }

        public string BudgetTypeName => Template.BudgetType?.Name;
        public BudgetTemplateDetailModel SelectedDetail { get => selectedDetail; set => Set(ref selectedDetail, value); }
        public string ErrorText { get => errorText; private set => Set(ref errorText, value); }

        /// <summary>
        /// Id 0 starts a new template.
        /// </summary>
        public void Load(int budgetTemplateId)
        {
            Template = budgetTemplateId == 0 ? new BudgetTemplateModel() : budgetTemplateService.GetBudgetTemplate(budgetTemplateId);
            // Both type properties derive from Template, so they are raised after it is replaced.
            OnPropertyChanged(nameof(BudgetTypeId));
            OnPropertyChanged(nameof(BudgetTypeName));
        }

        /// <summary>
        /// Saves a valid template; otherwise ErrorText tells why not.
        /// </summary>
        public bool Save()
        {
            var validation = budgetTemplateService.ValidateBudgetTemplate(Template);
            // ErrorText is overwritten on every attempt, whether valid or not.
            ErrorText = validation.Message;
            if (validation.IsValid)
                budgetTemplateService.SaveBudgetTemplate(Template);
            return validation.IsValid;
        }

        private void AddDetail()
        {
            var detail = new BudgetTemplateDetailModel();
            // A new line joins the template only when its dialog returns true.
            if (detailViewFactory.CreateView().ShowView(detail))
                Template.Details.Add(detail);
        }

        /// <summary>
        /// The line is edited as a copy, so a cancelled dialog leaves it as it was.
        /// </summary>
        private void EditDetail()
        {
            var copy = (BudgetTemplateDetailModel)new BudgetTemplateDetailModel().InjectFrom<CloneInjection>(SelectedDetail);
            if (detailViewFactory.CreateView().ShowView(copy))
                Template.Details[Template.Details.IndexOf(SelectedDetail)] = copy;
        }
    }
}
