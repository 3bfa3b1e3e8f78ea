/*
 * Employee search dialog started from text, with an option to include inactive employees.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IEmployeeSearchView : IView
    {
        int Result { get; }
        bool Search(string search);
		bool ShowInactiveEmployees { get; set; }
	}
}
