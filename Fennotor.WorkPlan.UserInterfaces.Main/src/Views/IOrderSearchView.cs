/*
 * Order search dialog started from text, with an option to include ended orders.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IOrderSearchView : IView
    {
        int Result { get; }
        bool Search(string search);
		bool ShowEndedOrders { get; set; }
	}
}
