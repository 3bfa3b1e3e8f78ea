/*
 * Dialog showing invoice transactions for an order and an employee.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
	public interface IInvoiceTransactionsView : IView
	{
        bool ShowView(int orderRef, int employeeRef);
	}
}
