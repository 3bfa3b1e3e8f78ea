/*
 * Project search dialog started from text, exposing an integer result.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IProjectSearchView : IView
    {
        int Result { get; }
        bool Search(string search);
    }
}
