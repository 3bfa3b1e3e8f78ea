/*
 * Declares the budget screens' view contracts, each extending IView with a ShowView method
 * returning bool.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.Budget.Views
{
	public interface IBudgetMainView : IView
	{
		bool ShowView();
	}

	public interface IRenewBudgetView : IView
	{
		bool ShowView();
	}

	public interface IBudgetTemplateView : IView
	{
		/// <summary>
		/// Opens by template id, unlike the parameterless main and renew views.
		/// </summary>
		bool ShowView(int budgetTemplateId);
	}
	
	public interface IGenerateBudgetFromTemplateView : IView
	{
		bool ShowView(int budgetTemplateId);
	}

	public interface IBudgetTemplateDetailView : IView
	{
		bool ShowView(Models.BudgetTemplateDetailModel model);
	}
}
