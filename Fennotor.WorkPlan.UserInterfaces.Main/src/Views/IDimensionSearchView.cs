/*
 * Search dialog for a settable dimension type, started from text and exposing an integer result.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IDimensionSearchView : IView
    {
        int Result { get; }
        bool Search(string search);
		int DimensionType { get; set; }
	}
}
