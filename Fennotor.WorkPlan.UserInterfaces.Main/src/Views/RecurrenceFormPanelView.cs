/*
 * Windows Forms panel placed in the recurrence form to collect a rule's order, employee, hour
 * activity, amount and times. The properties carry values in and out, and the host calls
 * Initialize to fill the boxes, Verify to mark wrong fields, and Accept to parse the boxes back
 * into the properties. Accept parses without checks, so it expects Verify to have returned true
 * first. Amounts are shown and parsed in the current culture, so the same text works in both
 * directions.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Fennotor.WorkPlan.RecurrenceGUI.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.UserControls;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    /// <summary>
    /// The new rule's order, employee, hour activity, amount and times in the recurrence form. A
    /// field left at 0 starts with the window's selected order or employee.
    /// </summary>
    public class RecurrenceFormPanelView : UserControl, IRecurrenceFormPanelView, IRecurrenceFormCustomControl
    {
        private readonly ISelection selection;
        private readonly IStringProvider strings;
        /// <summary>
        /// Shows a mark next to each box that fails Verify.
        /// </summary>
        private readonly ErrorProvider errors = new ErrorProvider();
        private readonly TextBox order = new TextBox();
        private readonly TextBox employee = new TextBox();
        private readonly TextBox hourActivity = new TextBox();
        private readonly TextBox amount = new TextBox();
        private readonly TimeTextBox fromTime = new TimeTextBox();
        private readonly TimeTextBox toTime = new TimeTextBox();

        public RecurrenceFormPanelView(ISelection selection, IStringProvider strings)
        {
            this.selection = selection;
            this.strings = strings;
            // With four columns, each label and box pair takes two cells, so the six fields fill
            // three rows.
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, AutoSize = true };
            AddField(table, "Order", order);
            AddField(table, "Employee", employee);
            AddField(table, "Hour activity", hourActivity);
            AddField(table, "Amount", amount);
            AddField(table, "From", fromTime);
            AddField(table, "To", toTime);
            Controls.Add(table);
            Height = 90;
        }

        private static void AddField(TableLayoutPanel table, string label, Control box)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(box);
        }

        public int EmployeeRef { get; set; }
        public int OrderRef { get; set; }
        public int HourActivityRef { get; set; }
        public decimal Amount { get; set; }
        public DateTime FromTime { get; set; }
        public DateTime ToTime { get; set; }

        public UserControl GetControl()
        {
            return this;
        }

        public void Initialize()
        {
            // Defaults come from the window's selection only for a field still at 0 and only in
            // the matching group mode; for example, in order mode with group 12, OrderRef 0
            // becomes 12 and EmployeeRef stays 0.
            if (OrderRef == 0 && selection.GroupMode == GroupMode.Order)
                OrderRef = selection.ActiveSelection.GroupRef;
            if (EmployeeRef == 0 && selection.GroupMode == GroupMode.Employee)
                EmployeeRef = selection.ActiveSelection.GroupRef;
            // A value of 0 is shown as an empty box, which Verify then rejects.
            order.Text = OrderRef == 0 ? "" : OrderRef.ToString();
            employee.Text = EmployeeRef == 0 ? "" : EmployeeRef.ToString();
            hourActivity.Text = HourActivityRef == 0 ? "" : HourActivityRef.ToString();
            amount.Text = Amount == 0 ? "" : Amount.ToString(CultureInfo.CurrentCulture);
            fromTime.Time = FromTime;
            toTime.Time = ToTime;
        }

        /// <summary>
        /// The references must be numbers above 0, the amount a number above 0, and To not before
        /// From; each wrong field is marked.
        /// </summary>
        public bool Verify()
        {
            int value;
            decimal number;
            var valid = Check(order, int.TryParse(order.Text, out value) && value > 0);
            // The &= still calls Check for every field after a failure, so all wrong fields are
            // marked at once.
            valid &= Check(employee, int.TryParse(employee.Text, out value) && value > 0);
            valid &= Check(hourActivity, int.TryParse(hourActivity.Text, out value) && value > 0);
            // Parsed in the current culture with thousands separators allowed; in a culture with a
            // comma decimal, "7,5" reads as 7.5.
            valid &= Check(amount, decimal.TryParse(amount.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out number) && number > 0);
            // Equal times pass; only a To earlier than From fails.
            valid &= Check(toTime, toTime.Time >= fromTime.Time);
            return valid;
        }

        private bool Check(Control box, bool valid)
        {
            // An empty message clears an earlier mark on that box.
            errors.SetError(box, valid ? "" : strings.Get("workplan.workplan.messages.invalid_value"));
            return valid;
        }

        public void Accept()
        {
            // int.Parse and decimal.Parse throw on text that Verify would have rejected.
            OrderRef = int.Parse(order.Text);
            EmployeeRef = int.Parse(employee.Text);
            HourActivityRef = int.Parse(hourActivity.Text);
            Amount = decimal.Parse(amount.Text, NumberStyles.Number, CultureInfo.CurrentCulture);
            FromTime = fromTime.Time;
            ToTime = toTime.Time;
        }
    }
}
