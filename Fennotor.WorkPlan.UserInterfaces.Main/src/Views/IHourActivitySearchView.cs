/*
 * Hour activity search dialog started from text, optionally limited to activities without a budget
 * type.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IHourActivitySearchView : IView
    {
        int Result { get; }
        bool Search(string search);
		bool ShowOnlyWithoutBudgetType { get; set; }
	}
}
