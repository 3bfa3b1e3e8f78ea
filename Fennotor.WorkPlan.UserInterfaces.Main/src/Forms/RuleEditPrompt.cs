using System.Windows.Forms;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Forms
{
    /// <summary>
    /// Asks how a changed day amount of a rule is kept: Yes changes the rule for the whole plan, No
    /// makes a deviation for that day, Cancel drops the change.
    /// </summary>
    public class RuleEditPrompt : Form
    {
        public RuleEditPrompt()
        {
            Text = "Change rule";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 80);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(new Button { Text = "This day", DialogResult = DialogResult.No, AutoSize = true });
            buttons.Controls.Add(new Button { Text = "Whole rule", DialogResult = DialogResult.Yes, AutoSize = true });

            Controls.Add(new Label { Text = "Change the amount for the whole rule, or as a deviation for this day only?", Dock = DockStyle.Fill });
            Controls.Add(buttons);
            CancelButton = cancelButton;
        }
    }
}
