/*
 * Shows a work-plan schedule in a Telerik ScheduleView and keeps the view model's appointments in
 * step with the range the control displays. The window's load, every change of visible range and
 * every press of the groups button call Fetch, which passes the visible start and end to the view
 * model. A nested selector styles appointments from the view model's row and style lookups. On
 * load, settings supply the timeline's day start and end, and the groups string saved for the
 * current group mode is restored. Printing scales the control to fit the printer's imageable area.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using Fennotor.WorkPlan.UserInterfaces.Main.ViewModels;

using Fennotor.WorkPlan.UserInterfaces.Main.Selection;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public partial class WorkPlanScheduleView : Window, IWorkPlanScheduleView
    {
        /// <summary>
        /// Shared with the style selector and used as DataContext; Groups and CurrentDate only
        /// forward to it.
        /// </summary>
        private WorkPlanScheduleViewModel viewModel;

        public int[] Groups
        {
            get
            {
                return viewModel.Groups;
            }
            set
            {
                viewModel.Groups = value;
            }
        }
        public DateTime CurrentDate
        {
            get
            {
                return viewModel.CurrentDate;
            }
            set
            {
                viewModel.CurrentDate = value;

            }
        }

        ISelection selection;
        IGSettingsRepository gsettings;
        ISettingsRepository settings;

        AppointmentStyleSelector appointmentStyleSelector;

        public WorkPlanScheduleView(WorkPlanScheduleViewModel viewModel, ISelection selection,
            IGSettingsRepository gsettings, ISettingsRepository settings)
        {
            this.viewModel = viewModel;
            this.selection = selection;
            this.gsettings = gsettings;
            this.settings = settings;

            appointmentStyleSelector = new AppointmentStyleSelector(this.viewModel);

            DataContext = this.viewModel;
            InitializeComponent();

            // The selector can only be attached here because rsvMain is assigned by
            // InitializeComponent.
            rsvMain.AppointmentStyleSelector = appointmentStyleSelector;
        }

        /// <summary>
        /// Reads the first three colon-separated parts as hours, minutes and seconds, so "07:30:00"
        /// gives 7 h 30 min. A part that fails to parse counts as 0, and any parts after the third
        /// are ignored.
        /// </summary>
        System.TimeSpan ParseTimeOfDay(string value)
        {
            string[] ss = value.Split(':');
            // Fewer than three parts, such as "07:30", throw, and the exception leaves
            // Window_Loaded unhandled.
            if (ss.Length < 3)
                throw new Exception("The value passed to ParseTimeOfDay() is not a valid time of day. The expected format is HH:MM:SS.");

            int h = 0;
            int m = 0;
            int s = 0;

            int.TryParse(ss[0], out h);
            int.TryParse(ss[1], out m);
            int.TryParse(ss[2], out s);

            return new System.TimeSpan(h, m, s);
        }

        public class AppointmentStyleSelector : OrientedAppointmentItemStyleSelector
        {
            WorkPlanScheduleViewModel viewModel;

            public AppointmentStyleSelector(WorkPlanScheduleViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            /// <summary>
            /// An appointment the view model holds is styled by going from appointment to row, from
            /// row to app ref, and from app ref to a style. Any other item falls back to the base
            /// selector.
            /// </summary>
            public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
            {
                IAppointment app = item as IAppointment;

                if (viewModel.Appointments.Contains(app))
                {
                    var row = viewModel.RowByAppointment[app];
                    return viewModel.StyleByAppRef[viewModel.GetAppRef(row)];
                }
                else
                {
                    return base.SelectStyle(item, container, activeViewDefinition);
                }
            }
        }

        void Fetch()
        {
            var vr = rsvMain.VisibleRange;
            viewModel.Fetch(vr.Start, vr.End);
        }

        /// <summary>
        /// Each scroll or change of view reloads appointments for the newly visible span.
        /// </summary>
        private void rsvMain_VisibleRangeChanged(object sender, EventArgs e)
        {
            Fetch();
        }

        private void rsvMain_AppointmentCreating(object sender, AppointmentCreatingEventArgs e)
        {
            // Creating, deleting and editing are all cancelled, so the user cannot change the plan
            // through the control.
            e.Cancel = true;
        }

        private void rsvMain_AppointmentDeleting(object sender, AppointmentDeletingEventArgs e)
        {
            e.Cancel = true;
        }

        private void rsvMain_AppointmentEditing(object sender, AppointmentEditingEventArgs e)
        {
            e.Cancel = true;
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            var scheduler = rsvMain;

            // 1. Show the print dialog and get the results.
            var dialog = new System.Windows.Controls.PrintDialog();
            var dialogResult = dialog.ShowDialog();
            if (!dialogResult.GetValueOrDefault()) return;

            // 2. Get the printing area (as far as I know we cannot use full A4, only minus margins).
            var capabilities = dialog.PrintQueue.GetPrintCapabilities();
            var area = capabilities.PageImageableArea;

            // 3. Print a scaled version of the Scheduler.
            // A. Determioe the scaling
            var scaleWidth = area.ExtentWidth / scheduler.ActualWidth;
            var scaleHeight = area.ExtentHeight / scheduler.ActualHeight;
            var uniformScale = Math.Min(scaleWidth, scaleHeight);
            // B. Construct a transformation
            var scaleTransform = new ScaleTransform(uniformScale, uniformScale);

            // C. Transform before measuring
            scheduler.LayoutTransform = scaleTransform;

            var printHeight = dialog.PrintableAreaHeight;
            var printWidth = dialog.PrintableAreaWidth;

            var printSize = new System.Windows.Size(printWidth, printHeight);

            var position = new System.Windows.Point(area.OriginWidth, area.OriginHeight);
            var newRenderSize = new System.Windows.Rect(position, printSize);

            // D. Actually calculate the visuals and set them to the new size
            scheduler.Measure(printSize);
            scheduler.Arrange(newRenderSize);

            // 4. Print the scheduler as a 2D visual.
            dialog.PrintVisual(scheduler, "WorkPlan " + selection.GroupMode.ToString() + " " + String.Join(",", viewModel.Groups) + " " + CurrentDate.ToString("yyyy-MM-dd"));

            // Clearing the transform restores the on-screen scale once the visual has been sent to
            // the printer.
            scheduler.LayoutTransform = null;
        }

        private void btnSetGroups_Click(object sender, RoutedEventArgs e)
        {
            var s = txtGroups.Text;

            // GroupsText is set before Fetch so the reload uses the new groups.
            viewModel.GroupsText = s;
            Fetch();

            // Keyed by group mode, so each mode keeps its own groups string, which Window_Loaded
            // reads back.
            gsettings.Set("WorkPlanScheduleWindow", "GroupString_" + selection.GroupMode.ToString(), s);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var rawday = settings.Get("workplan.schedule.timeline_day_start_time");
            if (rawday != null)
            {
                var day = ParseTimeOfDay(rawday);
                // Only view definitions 0, 1 and 3 receive the times; index 2 keeps its XAML
                // values. A null setting leaves the times unchanged.
                rsvMain.ViewDefinitions[0].DayStartTime = day;
                rsvMain.ViewDefinitions[1].DayStartTime = day;
                rsvMain.ViewDefinitions[3].DayStartTime = day;
            }

            var rawevening = settings.Get("workplan.schedule.timeline_day_end_time");
            if (rawevening != null)
            {
                var evening = ParseTimeOfDay(rawevening);
                rsvMain.ViewDefinitions[0].DayEndTime = evening;
                rsvMain.ViewDefinitions[1].DayEndTime = evening;
                rsvMain.ViewDefinitions[3].DayEndTime = evening;
            }

            txtGroups.Text = gsettings.Get("WorkPlanScheduleWindow", "GroupString_" + selection.GroupMode.ToString());
            
            Fetch();
        }

        public bool ShowView()
        {
            // A null dialog result, as when the window is closed without setting DialogResult,
            // counts as false.
            return ShowDialog().GetValueOrDefault();
        }
    }
}
