// Stands in for the ERP's search dialog (Fennotor.Interop.UniV3.SearchGUI.UniSmartSearch): a plain
// WinForms box at the given screen position, prefilled with the value of the initial filter
// ("field=value"), that returns the key the user enters. The ERP's search definitions and their
// result lists are not had here.
using System.Drawing;
using System.Windows.Forms;
using Fennotor.Common.Exceptions;
using Fennotor.Interop.UniV3.UserConnections;

namespace Fennotor.Interop.UniV3.SearchGUI
{
    public class UniSmartSearch
    {
        private readonly string searchDefinitionName;

        public UniSmartSearch(IUniClientConnection connection, string searchDefinitionName, string extraWhereSql)
        {
            this.searchDefinitionName = searchDefinitionName;
        }

        /// <summary>
        /// Cancel throws UserCancelledException.
        /// </summary>
        public string Show(string initialFilter, Point screenPos)
        {
            using (var form = new Form { Text = searchDefinitionName, StartPosition = FormStartPosition.Manual, Location = screenPos, ClientSize = new Size(260, 60), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false })
            {
                var text = new TextBox { Text = initialFilter == null ? "" : initialFilter.Substring(initialFilter.IndexOf('=') + 1), Bounds = new Rectangle(8, 8, 244, 20) };
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(96, 32, 75, 23) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(177, 32, 75, 23) };
                form.Controls.AddRange(new Control[] { text, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK)
                    throw new UserCancelledException();
                return text.Text.Trim();
            }
        }
    }
}
