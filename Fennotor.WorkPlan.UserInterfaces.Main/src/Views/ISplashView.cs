/*
 * Splash window with two show methods, each returning a bool.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface ISplashView : IView
    {
        bool ShowView();
        bool ShowSplash();
    }
}
