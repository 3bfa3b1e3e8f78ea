using System.Windows.Forms;

namespace Fennotor.WorkPlan.UserInterfaces.Main.UserControls
{
    /// <summary>
    /// Shows its Text as an information line in the recurrence form's custom area.
    /// </summary>
    public class WorkPlanRecurrenceFormInfoPanel : UserControl
    {
        private readonly Label label = new Label { Dock = DockStyle.Fill, Padding = new Padding(4) };

        public WorkPlanRecurrenceFormInfoPanel()
        {
            Controls.Add(label);
        }

        public override string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }
    }
}
