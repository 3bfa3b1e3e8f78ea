/*
 * Dialog opened for a work plan, whose position can be set and whose width can be read for
 * placement.
 */
using System.Windows;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IInvoicePayrollView : IView
    {
        bool ShowView(int workPlanRef);
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; }
    }
}
