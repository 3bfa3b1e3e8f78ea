using System;
using System.Linq;
using System.Windows.Forms;
using Fennotor.WorkPlan;
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.RecurrenceGUI;
using Fennotor.WorkPlan.RecurrenceGUI.Interfaces;
using Fennotor.WorkPlan.Strings;

// Opens the RecurrenceForm as the main program's rule dialog does, then prints the pattern.
// Usage: RecurrenceFormExample.exe [--ok-after SECONDS]  (clicks OK by itself after SECONDS)
namespace RecurrenceFormExample
{
    class StringProvider : IStringProvider
    {
        public string Get(string key) { return SharedStrings.GetString(key); }
        public string GetOrDefault(string key, string defaultValue) { return SharedStrings.GetStringOrDefault(key, defaultValue); }
    }

    /// <summary>
    /// The host's own field above the pattern: hours per day, which must be above zero.
    /// </summary>
    class HoursPanel : UserControl, IRecurrenceFormCustomControl
    {
        private readonly NumericUpDown hours = new NumericUpDown { Left = 110, DecimalPlaces = 2, Maximum = 24 };
        public decimal Hours;

        public HoursPanel()
        {
            Height = 30;
            Controls.Add(new Label { Text = "Hours per day:", Top = 4, AutoSize = true });
            Controls.Add(hours);
        }

        public void Initialize() { hours.Value = 7.5m; }
        public bool Verify() { return hours.Value > 0; }
        public void Accept() { Hours = hours.Value; }
    }

    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            SharedStrings.LanguageName = "english";
            var frm = new RecurrenceForm(new StringProvider());
            frm.Text = "New rule";
            // As the host does by default: the rule runs to the end of the next year.
            frm.StartDateChanged += (s, e) => e.NewEndDate = new DateTime(e.StartDate.Year + 1, 12, 31);

            var pattern = new SimpleRecurrencePattern {
                Frequency = SimpleRecurrenceFrequency.Weekly,
                Interval = 2,
                DateStart = DateTime.Today,
                DateEnd = DateTime.Today.AddMonths(3)
            };
            pattern.WeekDays.Add(DayOfWeek.Monday);
            pattern.WeekDays.Add(DayOfWeek.Wednesday);
            frm.SetSimpleRecurrencePattern(pattern);

            var panel = new HoursPanel { Dock = DockStyle.Fill };
            frm.CustomControl = panel;

            int i = Array.IndexOf(args, "--ok-after");
            if (i >= 0)
            {
                var timer = new Timer { Interval = (int)(double.Parse(args[i + 1]) * 1000) };
                timer.Tick += (s, e) => { timer.Stop(); ((Button)frm.Controls.Find("btnOK", true)[0]).PerformClick(); };
                frm.Shown += (s, e) => timer.Start();
            }

            var result = frm.ShowDialog();
            var srp = frm.GetSimpleRecurrencePattern();
            Console.WriteLine("Result:    {0}", result);
            Console.WriteLine("Hours:     {0}", panel.Hours);
            Console.WriteLine("Frequency: {0}, every {1}, days {2}", srp.Frequency, srp.Interval, srp.WeekDays.GetTextString());
            Console.WriteLine("Period:    {0:yyyy-MM-dd} - {1:yyyy-MM-dd}", srp.DateStart, srp.DateEnd);
            Console.WriteLine("First dates: {0}", string.Join(", ", srp.GetRecurrencePattern().GenerateOccurrences(5).Select(d => d.ToString("ddd yyyy-MM-dd"))));
            return result == DialogResult.OK ? 0 : 1;
        }
    }
}
