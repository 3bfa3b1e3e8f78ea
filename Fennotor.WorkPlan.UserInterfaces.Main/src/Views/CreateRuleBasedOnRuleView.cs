/*
 * Shows a modal recurrence dialog for building a new rule from an existing one, where only the
 * period can be edited and an info panel says the amount is fixed. The caller can set
 * RecurrencePattern before ShowView to preload the form, and reads the resulting pattern from the
 * same property afterwards. While the dialog is open, each start date change sets a new end date
 * from two settings.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.RecurrenceGUI;
using Fennotor.WorkPlan.UserInterfaces.Main.UserControls;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.Common;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public class CreateRuleBasedOnRuleView : ICreateRuleBasedOnRuleView
    {
        // Private fields
        private ISettingsRepository settings;
        private readonly IStringProvider strings;
        private readonly IFactory<RecurrenceForm> recurrenceFormFactory;

        public Fennotor.WorkPlan.Recurrence.SimpleRecurrencePattern RecurrencePattern { get; set; }

        // ctor
        public CreateRuleBasedOnRuleView(ISettingsRepository settings, IStringProvider strings, 
            IFactory<RecurrenceForm> recurrenceFormFactory)
        {
            this.settings = settings;
            this.strings = strings;
            this.recurrenceFormFactory = recurrenceFormFactory;
        }

        //ShowForm
        public bool ShowView()
        {
            RecurrenceForm frm = recurrenceFormFactory.Create();

            frm.Text = strings.Get("workplan.create_rule_based_on_rule.window_title");

            // Disable the pattern (only the Recurrenceform-Period group has to been enabled):
            frm.EnablePattern = false;
            // Hooked before the pattern is set, so a start date change raised by
            // SetSimpleRecurrencePattern would also reach the handler.
            frm.StartDateChanged += Frm_StartDateChanged;

            var frmInfoPanel = new WorkPlanRecurrenceFormInfoPanel();
            frmInfoPanel.Dock = DockStyle.Fill;
            frmInfoPanel.Text = strings.Get("workplan.create_rule_based_on_rule.messages.info_amount_not_editable");

            // Give the form the Recurrencepattern, (otherwise the last controlledgroup would get selected).
            if (RecurrencePattern != null) frm.SetSimpleRecurrencePattern(RecurrencePattern);
            frm.CustomControl = frmInfoPanel;

            var result = frm.ShowDialog();

            // Read back whichever button closed the dialog, so RecurrencePattern is overwritten
            // even on cancel; this happens before the form is disposed.
            RecurrencePattern = frm.GetSimpleRecurrencePattern();
            frm.Dispose();

            return result == DialogResult.OK;
        }

        private void Frm_StartDateChanged(object sender, RecurrenceForm.StartDateChangedEventArgs e)
        {
            // Both settings are read again on every start date change, so edits to them take
            // effect without reopening the dialog.
            var yearsToAdd = settings.GetInt("workplan.rule.default_length_years");
            var method = (RecurrenceEndDateCalculationMehod)settings.GetInt("workplan.rule.default_enddate_calculation_method");
            switch (method)
            {
                // With a start in year Y and a setting of 2 years, the end becomes 31 December of
                // year Y+2.
                case RecurrenceEndDateCalculationMehod.LastDayOfYear:
                    e.NewEndDate = new DateTime(e.StartDate.Year + yearsToAdd, 12, 31);
                    break;
                // The same 31 December is passed to DateByDayOfWeek with Sunday, and only its date
                // part is kept; any other method value leaves NewEndDate as it was.
                case RecurrenceEndDateCalculationMehod.LastDayOfLastWeekOfYear:
                    e.NewEndDate = (new DateTime(e.StartDate.Year + yearsToAdd, 12, 31)).DateByDayOfWeek(System.DayOfWeek.Sunday).Date;
                    break;
            }
        }
    }
}
