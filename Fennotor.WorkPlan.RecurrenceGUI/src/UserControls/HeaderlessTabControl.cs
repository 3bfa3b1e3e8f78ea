using System.Drawing;
using System.Windows.Forms;

namespace Fennotor.WorkPlan.RecurrenceGUI.UserControls
{
    /// <summary>
    /// A TabControl whose pages fill the whole control, covering the tab headers; the page is
    /// chosen in code through SelectedTab.
    /// </summary>
    public class HeaderlessTabControl : TabControl
    {
        public override Rectangle DisplayRectangle
        {
            get { return ClientRectangle; }
        }
    }
}
