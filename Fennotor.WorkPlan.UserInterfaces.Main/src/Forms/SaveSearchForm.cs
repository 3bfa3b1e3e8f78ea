/*
 * A modal Windows Forms dialog, built in code, that asks for a search name and returns it trimmed.
 * PromptSaveSearch treats a blank name the same as Cancel.
 */
using System.Windows.Forms;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Forms
{
    /// <summary>
    /// Asks for the name a search is saved under.
    /// </summary>
    public class SaveSearchForm : Form, ISaveSearchPrompt
    {
        private readonly TextBox nameTextBox = new TextBox { Dock = DockStyle.Top };

        public SaveSearchForm()
        {
            Text = "Save search";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 70);

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(okButton);
            buttons.Controls.Add(cancelButton);

            // Docked controls are laid out from the last added to the first, so the label sits
            // above the text box and the button panel takes the bottom.
            Controls.Add(buttons);
            Controls.Add(nameTextBox);
            Controls.Add(new Label { Text = "Name", Dock = DockStyle.Top });
            // Enter presses OK and Escape presses Cancel; each button's DialogResult closes the
            // form with that result.
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Leading and trailing spaces are dropped, so a name made only of spaces counts as empty.
        /// </summary>
        public string SearchName => nameTextBox.Text.Trim();

        /// <summary>
        /// True when the user pressed OK with a name.
        /// </summary>
        public bool PromptSaveSearch()
        {
            // The name is checked only after OK.
            return ShowDialog() == DialogResult.OK && SearchName.Length > 0;
        }
    }
}
