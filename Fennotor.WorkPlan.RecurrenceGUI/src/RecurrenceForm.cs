/*
 * Implements a dialog for building a recurrence rule from a frequency, its per-frequency options
 * and a start/end range. The four frequency radio buttons switch pages of a headerless tab
 * control, and each page holds the controls for that frequency. The constructor sets translated
 * texts. Load fills the combo boxes, then applies any pattern handed in earlier through
 * SetSimpleRecurrencePattern. GetSimpleRecurrencePattern reads the controls back into a
 * SimpleRecurrencePattern, which feeds the preview, the OK checks and GetRecurrencePattern. An
 * optional CustomControl is added to the layout and, if it implements
 * IRecurrenceFormCustomControl, is called on Load, on Shown and on OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.Recurrence.Utils;
using Fennotor.WorkPlan.RecurrenceGUI.Interfaces;

namespace Fennotor.WorkPlan.RecurrenceGUI {
    public partial class RecurrenceForm : Form {
        /// <summary>
        /// Raised every time the start picker's value changes, including changes made by Load and
        /// SetSimpleRecurrencePattern. After it returns, the end picker is set from the args.
        /// </summary>
        public event EventHandler<StartDateChangedEventArgs> StartDateChanged;
        /// <summary>
        /// The args are mutable so a subscriber can write NewEndDate back to the form. If it is
        /// left null, the handler falls back to 31 December of the start year.
        /// </summary>
        public class StartDateChangedEventArgs : EventArgs {
            /// <summary>
            /// Den nye startdatoen.
            /// </summary>
            public DateTime StartDate { get; set; }

            /// <summary>
            /// Brukes for å gi beskjed hvis sluttdatoen skal endres. Restriksjon som ikke
            /// håndheves i dette skjemaet: Sluttdatoen må være på eller etter både StartDate
            /// og dato for første forekomst i regelen.
            /// </summary>
            public DateTime? NewEndDate { get; set; }
        }

        /// <summary>
        /// Recorded by SetPreviewVisible only while the preview panel is expanded. It is used as
        /// the splitter distance when the panel is shown again.
        /// </summary>
        protected int MainPanelWidth;
        /// <summary>
        /// Width of the preview panel plus the splitter, recorded while the panel is expanded. The
        /// form shrinks or grows by this amount.
        /// </summary>
        protected int PreviewPanelWidth;
        /// <summary>
        /// Filled in Load with keys 1 to 7, and null before Load. Key 1 labels the Monday box and
        /// key 7 the Sunday box, so the numbering must match DayOfWeekU.GetName.
        /// </summary>
        protected Dictionary<int, string> WeekDayNames;

        /// <summary>
        /// Source of the translated texts. The constructor calls Get on it before anything else can
        /// run.
        /// </summary>
        private readonly IStringProvider strings;
        // A pattern set before Load, applied at the end of Load once the combo boxes have their items.
        private SimpleRecurrencePattern pendingPattern;
        /// <summary>
        /// Set true only at the end of Load, after every combo box has its data source. Until then,
        /// SetSimpleRecurrencePattern just stores the pattern.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// Must be assigned before the form loads, because Load is where it is placed into row 0 of
        /// tlpVertical, the auto-sized row above the Pattern group.
        /// </summary>
        public Control CustomControl { get; set; }

        /// <summary>
        /// Enables or disables the whole Pattern group; the range pickers and the buttons stay
        /// usable.
        /// </summary>
        public bool EnablePattern {
            get { return gbPattern.Enabled; }
            set { gbPattern.Enabled = value; }
        }

        /// <summary>
        /// InitializeComponent has to run first because it creates the controls whose texts are set
        /// below. The weekday checkbox labels are set later, in Load.
        /// </summary>
        public RecurrenceForm(IStringProvider strings) {
            this.strings = strings;

            InitializeComponent();

            // The preview toggle and the generate button are both given the text for the same key.
            chkPreview.Text = this.strings.Get("workplan.recurrence.buttons.show_preview");
            btnGeneratePreview.Text = this.strings.Get("workplan.recurrence.buttons.show_preview");

            // Frekvens
            gbPattern.Text = this.strings.Get("workplan.recurrence.group_pattern.header");
            rbDaily.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.daily");
            rbWeekly.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.weekly");
            rbMonthly.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.monthly");
            rbYearly.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.yearly");

            // Periode
            gbRange.Text = this.strings.Get("workplan.recurrence.group_range.header");
            lblRangeStart.Text = this.strings.Get("workplan.recurrence.group_range.labels.start");
            lblEnd.Text = this.strings.Get("workplan.recurrence.group_range.labels.end");

            // Daglig
            rbDailyInterval.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.daily_interval");
            lblDailyIntervalDays.Text = this.strings.Get("workplan.recurrence.group_pattern.labels.daily_interval_days");
            rbDailyEveryWorkDay.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.daily_every_workday");

            // Ukentlig
            lblWeeklyEvery.Text = this.strings.Get("workplan.recurrence.group_pattern.labels.weekly_every");
            lblWeeklyIntervalWeeks.Text = this.strings.Get("workplan.recurrence.group_pattern.labels.weekly_interval_weeks");

            // Månedlig
            rbMonthlyDay.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.monthly_day");
            rbMonthlyWeekDay.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.monthly_weekday");
            lblMonthlyOfEvery.Text = this.strings.Get("workplan.recurrence.group_pattern.labels.monthly_of_every");
            lblMonthlyIntervalMonths.Text = this.strings.Get("workplan.recurrence.group_pattern.labels.monthly_interval_months");

            // Årlig
            rbYearlyDay.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.yearly_day");
            rbYearlyWeekDay.Text = this.strings.Get("workplan.recurrence.group_pattern.buttons.yearly_weekday");
            lblYearlyWeekDayOf.Text = this.strings.Get("workplan.recurrence.group_pattern.labels.yearly_weekday_of");
            lvlYearlyOfEvery.Text = this.strings.Get("workplan.recurrence.group_pattern.labels.yearly_of_every");
            lblYearlyYears.Text = this.strings.Get("workplan.recurrence.group_pattern.labels.yearly_years");

            // Forhåndsvis
            rpPreview.DateColumn.HeaderText = this.strings.Get("workplan.common.columns.date");
            rpPreview.WeekDayColumn.HeaderText = this.strings.Get("workplan.common.columns.weekday");
        }

        /// <summary>
        /// Lets the toggle button show or hide the preview panel and resize the form to match.
        /// </summary>
        private void chkPreview_CheckedChanged(object sender, EventArgs e) {
            SetPreviewVisible(chkPreview.Checked);
        }

        /// <summary>
        /// Uppercases the first character and lowercases the rest, so "JANUARY" or "january" both
        /// become "January". An empty string makes Substring throw.
        /// </summary>
        protected string ProperCase(string s) {
            return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }

        /// <summary>
        /// The column names ID and Name match the ValueMember and DisplayMember the designer sets
        /// on every combo box that receives one of these tables.
        /// </summary>
        private DataTable NewComboTable(Type tid, Type tname) {
            return new DataTable() {
                                       Columns = {{"ID", tid}, {"Name", tname}}
                                   };
        }

        /// <summary>
        /// Skjemaets Load-eventhandler.
        /// </summary>
        private void RecurrenceForm_Load(object sender, EventArgs e) {
            // If this changes the picker's value, dtpRangeStart_ValueChanged runs, which raises
            // StartDateChanged and resets the end date.
            dtpRangeStart.Value = DateTime.Now.Date;
            // The preview panel is still expanded at this point, so this call records its widths
            // and then shrinks the form by them.
            SetPreviewVisible(false);

            if (CustomControl != null) {
                tlpVertical.Controls.Add(CustomControl, 0, 0);
            }

            // Ordbok av ukedaglabels
            WeekDayNames = new Dictionary<int, string>();

            // IDs 1 to 7 use the DayOfWeekU numbering. SetSimpleRecurrencePattern selects rows
            // through WeekDay.ToNumber, and GetSimpleRecurrencePattern maps the ID back through
            // DayOfWeekU.FromNumber.
            DataTable dtWeeks = NewComboTable(typeof(int), typeof(string));
            for (int i = 1; i <= 7; i++) {
                WeekDayNames.Add(i, DayOfWeekU.GetName(i));
                dtWeeks.Rows.Add(new object[] { i, DayOfWeekU.GetName(i) });
            }
            cbMonthlyWeekDay.DataSource = dtWeeks;
            cbYearlyWeekDay.DataSource = dtWeeks;

            chkMonday.Text = WeekDayNames[1];
            chkTuesday.Text = WeekDayNames[2];
            chkWednesday.Text = WeekDayNames[3];
            chkThursday.Text = WeekDayNames[4];
            chkFriday.Text = WeekDayNames[5];
            chkSaturday.Text = WeekDayNames[6];
            chkSunday.Text = WeekDayNames[7];

            // Alle 12 måneder
            var months = NewComboTable(typeof(int), typeof(string));
            for (int i = 1; i <= 12; i++) {
                // MonthNames is zero-based, so month i comes from index i - 1. The ID stays 1 to
                // 12 to match srp.Month.
                months.Rows.Add(new object[] { i, ProperCase(CultureInfo.CurrentCulture.DateTimeFormat.MonthNames[i - 1]) });
            }
            cbYearlyWeekdayMonth.DataSource = months;

            // Dager 1-31 i måneden
            var monthDays = NewComboTable(typeof(int), typeof(int));
            // Both columns hold the day number, so the list shows 1 to 31, and SelectedValue can
            // be cast straight to int.
            for (int i = 1; i <= 31; i++) {
                monthDays.Rows.Add(new object[] { i, i });
            }
            cbMonthlyDay.DataSource = monthDays;

            // Set before the pending pattern is applied; otherwise SetSimpleRecurrencePattern
            // would store it again instead of applying it.
            loaded = true;
            if (pendingPattern != null) SetSimpleRecurrencePattern(pendingPattern);

            (CustomControl as IRecurrenceFormCustomControl)?.Initialize();
        }

        /// <summary>
        /// Endre formens størrelse og visning av forhåndisvisningsdelen.
        /// </summary>
        /// <param name="show">
        /// Hvis true vises forhåndsvisningsdelen, og
        /// skjemaet blir større. Hvis false skjules forhåndsvisningsdelen og
        /// skjemaet krymper.
        /// </param>
        protected void SetPreviewVisible(bool show) {
            // Widths are measured only while the panel is expanded; when collapsed, the last
            // measured values are reused. With the designer sizes (form 704, splitter distance
            // 491, splitter width 4), Panel2 is 209, so PreviewPanelWidth is 213 and
            // MainPanelWidth is 491.
            if (!scMain.Panel2Collapsed) {
                PreviewPanelWidth = scMain.Panel2.Width + scMain.SplitterWidth;
                MainPanelWidth = scMain.Panel1.Width;
            }

            if (!scMain.Panel2Collapsed && !show) {
                Width -= PreviewPanelWidth; // Krymp skjemaet
            }

            if (scMain.Panel2Collapsed && show) {
                Width += PreviewPanelWidth; // Forstørr skjemaet 
            }
            // The width change comes before this line, so both branches use the state the panel
            // had on entry.
            scMain.Panel2Collapsed = !show;

            if (!scMain.Panel2Collapsed) {
                // Panel1 is the fixed panel. Restoring its recorded width after the form grows
                // makes the added width go to the preview.
                scMain.SplitterDistance = MainPanelWidth;
            }
        }

        /// <summary>
        /// Henter RecurrencePattern-objektet basert på brukerens
        /// endringer i forekomstens egenskaper, vises etter at brukeren har
        /// avsluttet arbeidet i komponenten, dvs. trykket på 'OK'.
        /// </summary>
        /// <returns>The newly created recurrence pattern.</returns>
        public RecurrencePattern GetRecurrencePattern() {
            // Builds the full pattern through the simple pattern, so it reflects the controls'
            // current state.
            return GetSimpleRecurrencePattern().GetRecurrencePattern();
        }

        /// <summary>
        /// Each case first checks the frequency radio button, whose handler shows the matching
        /// page, and then the sub-option. A NumericUpDown throws if srp.Interval or srp.Number is
        /// outside its designer range: 1–9999 daily, 1–99 weekly and monthly, 1–999 yearly, 1–5 for
        /// the weekday number.
        /// </summary>
        public void SetSimpleRecurrencePattern(SimpleRecurrencePattern srp) {
            if (!loaded) {
                pendingPattern = srp;
                return;
            }
            switch(srp.Frequency) {
                case SimpleRecurrenceFrequency.DailyInterval:
                    rbDaily.Checked = true;
                    rbDailyInterval.Checked = true;
                    numDailyInterval.Value = srp.Interval;
                    break;
                case SimpleRecurrenceFrequency.DailyEveryWorkDay:
                    rbDaily.Checked = true;
                    rbDailyEveryWorkDay.Checked = true;
                    break;
                case SimpleRecurrenceFrequency.Weekly:
                    rbWeekly.Checked = true;
                    numWeeklyInterval.Value = srp.Interval;
                    // Every weekday box is assigned, not only the checked ones, so boxes left
                    // checked by an earlier pattern are cleared.
                    chkMonday.Checked = srp.WeekDays.Contains(DayOfWeek.Monday);
                    chkTuesday.Checked = srp.WeekDays.Contains(DayOfWeek.Tuesday);
                    chkWednesday.Checked = srp.WeekDays.Contains(DayOfWeek.Wednesday);
                    chkThursday.Checked = srp.WeekDays.Contains(DayOfWeek.Thursday);
                    chkFriday.Checked = srp.WeekDays.Contains(DayOfWeek.Friday);
                    chkSaturday.Checked = srp.WeekDays.Contains(DayOfWeek.Saturday);
                    chkSunday.Checked = srp.WeekDays.Contains(DayOfWeek.Sunday);
                    break;
                case SimpleRecurrenceFrequency.MonthlyDay:
                    rbMonthly.Checked = true;
                    rbMonthlyDay.Checked = true;
                    numMonthlyInterval.Value = srp.Interval;
                    cbMonthlyDay.SelectedValue = srp.Day;
                    break;
                case SimpleRecurrenceFrequency.MonthlyWeekDay:
                    rbMonthly.Checked = true;
                    rbMonthlyWeekDay.Checked = true;
                    numMonthlyInterval.Value = srp.Interval;
                    cbMonthlyWeekDay.SelectedValue = srp.WeekDay.ToNumber();
                    numMonthlyWeekdayNo.Value = srp.Number;
                    break;
                case SimpleRecurrenceFrequency.YearlyDate:
                    rbYearly.Checked = true;
                    rbYearlyDay.Checked = true;
                    numYearlyInterval.Value = srp.Interval;
                    // Only the month and day are read back from this picker. 1984 is a leap year,
                    // so a 29 February pattern still builds a valid date.
                    dtpYearlyDay.Value = new DateTime(1984, srp.Month, srp.Day);
                    break;
                case SimpleRecurrenceFrequency.YearlyWeekDayNoOfMonth:
                    rbYearly.Checked = true;
                    rbYearlyWeekDay.Checked = true;
                    numYearlyInterval.Value = srp.Interval;
                    cbYearlyWeekdayMonth.SelectedValue = srp.Month;
                    cbYearlyWeekDay.SelectedValue = srp.WeekDay.ToNumber();
                    numYearlyWeekdayNo.Value = srp.Number;
                    break;
            }
            // The start is set before the end on purpose: setting the start fires
            // dtpRangeStart_ValueChanged, which overwrites the end date, and the next line then
            // restores srp.DateEnd.
            dtpRangeStart.Value = srp.DateStart;
            dtpRangeEnd.Value = srp.DateEnd;
        }

        /// <summary>
        /// Both range dates are cut to midnight. Only the fields for the chosen frequency and
        /// sub-option are filled; the rest keep the new object's defaults.
        /// </summary>
        public SimpleRecurrencePattern GetSimpleRecurrencePattern() {
            var srp = new SimpleRecurrencePattern();

            // Periode
            srp.DateStart = dtpRangeStart.Value.Date;
            srp.DateEnd = dtpRangeEnd.Value.Date;

            // Finn ut hvilken type forekomst det er
            if (rbDaily.Checked) {
                if (rbDailyInterval.Checked) {
                    srp.Frequency = SimpleRecurrenceFrequency.DailyInterval;
                    srp.Interval = (int)numDailyInterval.Value;
                } else if (rbDailyEveryWorkDay.Checked) {
                    srp.Frequency = SimpleRecurrenceFrequency.DailyEveryWorkDay;
                }
            } else if (rbWeekly.Checked) {
                srp.Frequency = SimpleRecurrenceFrequency.Weekly;
                srp.Interval = (int)numWeeklyInterval.Value;

                // Days are added in Monday-to-Sunday order, one for each checked box.
                if (chkMonday.Checked) srp.WeekDays.Add(DayOfWeek.Monday);
                if (chkTuesday.Checked) srp.WeekDays.Add(DayOfWeek.Tuesday);
                if (chkWednesday.Checked) srp.WeekDays.Add(DayOfWeek.Wednesday);
                if (chkThursday.Checked) srp.WeekDays.Add(DayOfWeek.Thursday);
                if (chkFriday.Checked) srp.WeekDays.Add(DayOfWeek.Friday);
                if (chkSaturday.Checked) srp.WeekDays.Add(DayOfWeek.Saturday);
                if (chkSunday.Checked) srp.WeekDays.Add(DayOfWeek.Sunday);
            } else if (rbMonthly.Checked) {
                // The interval is shared by both monthly options, so it is read before the branch.
                srp.Interval = (int)numMonthlyInterval.Value;
                if (rbMonthlyDay.Checked) {
                    srp.Frequency = SimpleRecurrenceFrequency.MonthlyDay;
                    srp.Day = (int)cbMonthlyDay.SelectedValue;
                } else if (rbMonthlyWeekDay.Checked) {
                    srp.Frequency = SimpleRecurrenceFrequency.MonthlyWeekDay;
                    srp.WeekDay = DayOfWeekU.FromNumber((int)cbMonthlyWeekDay.SelectedValue);
                    srp.Number = (int)numMonthlyWeekdayNo.Value;
                }
            } else if (rbYearly.Checked) {
                srp.Interval = (int)numYearlyInterval.Value;
                if (rbYearlyDay.Checked) {
                    srp.Frequency = SimpleRecurrenceFrequency.YearlyDate;
                    // The picker's year is ignored; only its month and day go into the pattern.
                    srp.Month = dtpYearlyDay.Value.Month;
                    srp.Day = dtpYearlyDay.Value.Day;
                } else if (rbYearlyWeekDay.Checked) {
                    srp.Frequency = SimpleRecurrenceFrequency.YearlyWeekDayNoOfMonth;
                    srp.Month = (int)cbYearlyWeekdayMonth.SelectedValue;
                    srp.WeekDay = DayOfWeekU.FromNumber((int)cbYearlyWeekDay.SelectedValue);
                    srp.Number = (int)numYearlyWeekdayNo.Value;
                }
            }
            return srp;
        }

        /// <summary>
        /// Calculates the end date of the recurrence pattern.
        /// </summary>
        protected DateTime CalculateEndDate() {
            // Delegates to the built pattern, so the result depends on the current control values.
            return GetRecurrencePattern().CalculateEndDate();
        }

        /// <summary>
        /// The preview span grows with the frequency: 62 days for daily, 186 for weekly, 730 for
        /// monthly and 7300 for yearly. Any other frequency also gets 7300.
        /// </summary>
        private void btnGeneratePreview_Click(object sender, EventArgs e) {
            var srp = GetSimpleRecurrencePattern();

            // Number of days to preview
            TimeSpan ts;
            switch(srp.Frequency) {
                case SimpleRecurrenceFrequency.DailyInterval:
                case SimpleRecurrenceFrequency.DailyEveryWorkDay:
                    ts = TimeSpan.FromDays(62); break;
                case SimpleRecurrenceFrequency.Weekly:
                    ts = TimeSpan.FromDays(186); break;
                case SimpleRecurrenceFrequency.MonthlyDay:
                case SimpleRecurrenceFrequency.MonthlyWeekDay:
                    ts = TimeSpan.FromDays(730); break;
                case SimpleRecurrenceFrequency.YearlyDate:
                case SimpleRecurrenceFrequency.YearlyWeekDayNoOfMonth:
                default:
                    ts = TimeSpan.FromDays(7300); break;
            }

            rpPreview.RecurrencePattern = srp.GetRecurrencePattern();
            rpPreview.GeneratePreview(ts, -1);
        }

        /// <summary>
        /// These handlers ignore the Checked value, so they also run when a button is cleared. Each
        /// one shows only its own page.
        /// </summary>
        private void rbDaily_CheckedChanged(object sender, EventArgs e) {
            htcPattern.SelectedTab = tpDaily;
        }

        private void rbWeekly_CheckedChanged(object sender, EventArgs e) {
            htcPattern.SelectedTab = tpWeekly;
        }

        private void rbMonthly_CheckedChanged(object sender, EventArgs e) {
            htcPattern.SelectedTab = tpMonthly;
        }

        private void rbYearly_CheckedChanged(object sender, EventArgs e) {
            htcPattern.SelectedTab = tpYearly;
        }

        /// <summary>
        /// The checks run in order and each returns without closing: weekly with no day chosen, end
        /// before start, a rule with no occurrences, then the custom control's Verify. Accept is
        /// called only after every check has passed.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e) {
            if (rbWeekly.Checked &&
                !chkMonday.Checked &&
                !chkTuesday.Checked &&
                !chkWednesday.Checked &&
                !chkThursday.Checked &&
                !chkFriday.Checked &&
                !chkSaturday.Checked &&
                !chkSunday.Checked) {
                MessageBox.Show("Ukentlig gjentakelse er valgt, men ingen dager er spesifisert. Vennligst spesifiser minst én dag.");
                return;
            }

            // This compares the full picker values, including time of day, while the pattern
            // itself uses only the dates.
            if(dtpRangeEnd.Value < dtpRangeStart.Value) {
                MessageBox.Show(
                    "Sluttdato er før startdato. Velg en sluttdato som er på eller etter startdato.", "Ugyldig regel",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }


            // Any stops at the first generated occurrence, so the rule only needs one hit to pass.
            if (!GetSimpleRecurrencePattern().GetRecurrencePattern().GenerateOccurrences(-1).Any()) {
                MessageBox.Show("Regelen har ingen inntreff.", "Ingen inntreff", MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            if (CustomControl is IRecurrenceFormCustomControl) {
                if (!((IRecurrenceFormCustomControl) CustomControl).Verify()) {
                    // Verify returning false leaves the form open with no message from this form.
                    return; // El. avbrytes hvis verifisering feiler
                }
                ((IRecurrenceFormCustomControl) CustomControl).Accept();
            }

            // Setting DialogResult before Close makes a ShowDialog caller receive OK; the Cancel
            // button gets Cancel from the designer.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void RecurrenceForm_Shown(object sender, EventArgs e) {
            (CustomControl as IRecurrenceFormCustomControl)?.Show();
        }

        /// <summary>
        /// Also fires for changes made in code. With no subscriber setting NewEndDate, a start
        /// anywhere in a given year moves the end to 31 December of that same year, replacing any
        /// end date chosen earlier.
        /// </summary>
        private void dtpRangeStart_ValueChanged(object sender, EventArgs e) {
            // Gi beskjed til kalleren om at startdatoen endres
            var args = new StartDateChangedEventArgs { StartDate = dtpRangeStart.Value.Date };
            StartDateChanged?.Invoke(this, args);

            // Endre sluttdato til slutten av året
            dtpRangeEnd.Value = args.NewEndDate ?? new DateTime(args.StartDate.Year, 12, 31);
        }
    }
}
