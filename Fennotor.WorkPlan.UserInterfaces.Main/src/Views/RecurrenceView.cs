/*
 * Opens a recurrence dialog from the factory and hosts the caller's panel in it. The dialog is
 * seeded with RecurrencePattern when one is set, and the pattern is read back afterwards. While
 * the dialog is open, each start date change is answered with a default end date computed from two
 * integer settings.
 */
using System;
using System.Windows.Forms;
using Fennotor.WorkPlan.RecurrenceGUI;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
  public class RecurrenceView : IRecurrenceView
  {
    public Recurrence.SimpleRecurrencePattern RecurrencePattern { get; set; }

    private ISettingsRepository settings;
    private readonly IFactory<RecurrenceForm> recurrenceFormFactory;

    public RecurrenceView(ISettingsRepository settings, IFactory<RecurrenceForm> recurrenceFormFactory)
    {
      this.settings = settings;
      this.recurrenceFormFactory = recurrenceFormFactory;
    }

    public bool ShowView(string title, IRecurrenceFormPanelView recurrenceFormPanelView)
    {
      var frm = recurrenceFormFactory.Create();
      frm.Text = title;

      frm.StartDateChanged += Frm_StartDateChanged;

      var panel = recurrenceFormPanelView.GetControl();
      panel.Dock = DockStyle.Fill;

      if (RecurrencePattern != null)
      {
        frm.SetSimpleRecurrencePattern(RecurrencePattern);
      }

      frm.CustomControl = panel;
      var result = frm.ShowDialog();
      // Read back even when the dialog is cancelled, so RecurrencePattern reflects the form's
      // state whatever the dialog result.
      RecurrencePattern = frm.GetSimpleRecurrencePattern();
      // The caller's panel is taken out before the form is disposed, so it can be shown again.
      panel.Parent = null;
      frm.Dispose();

      return result == DialogResult.OK;
    }

    private void Frm_StartDateChanged(object sender, RecurrenceForm.StartDateChangedEventArgs e)
    {
      var defaultLengthYears = settings.GetInt("workplan.rule.default_length_years");
      var method = (RecurrenceEndDateCalculationMehod)settings.GetInt("workplan.rule.default_enddate_calculation_method");

      switch (method)
      {
        case RecurrenceEndDateCalculationMehod.LastDayOfYear:

          // Example: a start of 2024-03-10 with a default length of 2 gives 2026-12-31. Any other
          // method value leaves NewEndDate untouched.
          e.NewEndDate = new DateTime(e.StartDate.Year + defaultLengthYears, 12, 31);

          break;

        case RecurrenceEndDateCalculationMehod.LastDayOfLastWeekOfYear:

          // Takes the same 31 December, passes it to DateByDayOfWeek with Sunday and keeps only
          // the date part.
          e.NewEndDate = new DateTime(e.StartDate.Year + defaultLengthYears, 12, 31)
            .DateByDayOfWeek(DayOfWeek.Sunday).Date;

          break;

      }
    }
  }
} 
