/*
 * Search dialog started from search text, exposing the selected department as an integer.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IDepartmentSearchView : IView
    {
        int Result { get; }
        bool Search(string search);
    }
}
