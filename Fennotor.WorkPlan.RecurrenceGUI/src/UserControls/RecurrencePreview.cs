/*
 * A Windows Forms control that fills a read-only grid with the dates a RecurrencePattern produces,
 * one row per date with its weekday name. The grid and both columns are built in code, and the
 * columns are exposed so a host can adjust them. RecurrencePattern must be set before
 * GeneratePreview is called.
 */
using System;
using System.Windows.Forms;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Recurrence;

namespace Fennotor.WorkPlan.RecurrenceGUI.UserControls
{
    /// <summary>
    /// Lists the dates of RecurrencePattern with their weekdays.
    /// </summary>
    public class RecurrencePreview : UserControl
    {
        private readonly DataGridView dgvDates;

        public DataGridViewTextBoxColumn DateColumn { get; }
        public DataGridViewTextBoxColumn WeekDayColumn { get; }

        public RecurrencePattern RecurrencePattern { get; set; }

        public RecurrencePreview()
        {
            DateColumn = new DataGridViewTextBoxColumn { HeaderText = "Date" };
            WeekDayColumn = new DataGridViewTextBoxColumn { HeaderText = "Weekday", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            // The grid is read-only and allows no added or deleted rows, so it shows only what
            // GeneratePreview puts in.
            dgvDates = new DataGridView {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            dgvDates.Columns.AddRange(DateColumn, WeekDayColumn);
            Controls.Add(dgvDates);
        }

        /// <summary>
        /// Shows the dates from the pattern's start through span, at most limit of them (-1: no limit).
        /// </summary>
        public void GeneratePreview(TimeSpan span, int limit)
        {
            // Old rows are cleared first, so each call shows only the latest preview.
            dgvDates.Rows.Clear();
            // The range is measured from the pattern's own start. Example: a span of 14 days with
            // a limit of 5 shows at most the first 5 occurrences in those 14 days.
            DateTime start = RecurrencePattern.DateStart;
            // ToShortDateString formats each date in the current culture.
            foreach (DateTime d in RecurrencePattern.GenerateOccurrences(start, start + span, limit))
                dgvDates.Rows.Add(d.ToShortDateString(), d.DayOfWeek.GetName());
        }
    }
}
