/*
 * Turns work plan rows for a date range into data for a Telerik ScheduleView: resource types,
 * group descriptions and appointments. The selection's GroupMode is read once, in the constructor.
 * It decides whether employees or orders form the schedule's groups; the other reference becomes
 * each appointment's subject. Groups, or its comma text, limits which groups Fetch reads, and null
 * means all of them. Fetch nulls the three bound collections, reads the rows, builds one resource
 * per group and one appointment per row in a known group, and fills RowByAppointment and
 * StyleByAppRef. It then publishes new collections.
 */
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.NameSources;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using System.Collections.Generic;
using System.Windows;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using System.Windows.Media;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    public class WorkPlanScheduleViewModel : INotifyPropertyChanged
    {
        #region private readonly fields

        /// <summary>
        /// Set only by the constructor. The selection's GroupMode is read there and again by every
        /// Fetch, and its ActiveSelection seeds Groups and CurrentDate.
        /// </summary>
        private ISelection selection;
        private IWorkPlanDbSource workPlanDbSource;
        private IFactory<UniTDbContext> uniTDbContextFactory;
        private IOrderNameSource orderNameSource;
        private IEmployeeNameSource employeeNameSource;
        private readonly IStringProvider strings;

        #endregion private readonly fields

        #region private fields

        /// <summary>
        /// Backing stores for the delegates chosen by OneTimeSetup. They map a row to its group
        /// reference, a group reference to its display name, and an appointment reference to its
        /// display name.
        /// </summary>
        private Func<WorkPlanRow, int> groupRefGetter;
        private Func<int, string> groupNameGetter;
        private Func<int, string> appNameGetter;

        private DateTime currentDate;
        /// <summary>
        /// Null means no filter: Fetch then reads rows of every group and takes the groups from the
        /// rows it finds.
        /// </summary>
        private int[] groups;

        private ObservableCollection<IAppointment> appointments;
        private ObservableCollection<IResourceType> resourceTypes;
        private ObservableCollection<GroupDescription> groupDescriptions;
        /// <summary>
        /// Lets a caller holding an appointment from the schedule get back the row it was built
        /// from. Fetch clears and refills the same instance.
        /// </summary>
        private IDictionary<IAppointment, WorkPlanRow> rowByAppointment;
        /// <summary>
        /// One background style per appointment reference, kept across every Fetch call.
        /// </summary>
        private IDictionary<int, Style> styleByAppRef;
        private Func<WorkPlanRow, int> getAppRef;

        #endregion private fields

        #region INotifyPropertyChanged fields

        /// <summary>
        /// The field: target puts NonSerialized on the event's generated backing field.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion //INotifyPropertyChanged fields

        #region public property accessors

        /// <summary>
        /// Though private, these still raise PropertyChanged under their own names when given a
        /// different delegate.
        /// </summary>
        private Func<WorkPlanRow, int> getGroupRef
        {
            get
            {
                return this.groupRefGetter;
            }

            set
            {
                if (object.Equals(this.groupRefGetter, value))
                {
                    return;
                }

                this.groupRefGetter = value;
                this.OnPropertyChanged("getGroupRef");
            }
        }

        private Func<int, string> getGroupName
        {
            get
            {
                return this.groupNameGetter;
            }

            set
            {
                if (object.Equals(this.groupNameGetter, value))
                {
                    return;
                }

                this.groupNameGetter = value;
                this.OnPropertyChanged("getGroupName");
            }
        }

        private Func<int, string> getAppName
        {
            get
            {
                return this.appNameGetter;
            }

            set
            {
                if (object.Equals(this.appNameGetter, value))
                {
                    return;
                }

                this.appNameGetter = value;
                this.OnPropertyChanged("getAppName");
            }
        }

        public DateTime CurrentDate
        {
            get
            {
                return this.currentDate;
            }

            set
            {
                if (object.Equals(this.currentDate, value))
                {
                    return;
                }

                this.currentDate = value;
                this.OnPropertyChanged("CurrentDate");
            }
        }

        public int[] Groups
        {
            get
            {
                return this.groups;
            }

            set
            {
                // Compares array references, not contents, so a new array with the same numbers
                // still raises all three events.
                if (object.Equals(this.groups, value))
                {
                    return;
                }

                this.groups = value;
                // GroupsText and Title are computed from Groups, so bindings to them must be told
                // as well.
                this.OnPropertyChanged("GroupsText");
                this.OnPropertyChanged("Title");
                this.OnPropertyChanged("Groups");
            }
        }

        /// <summary>
        /// Text form of Groups for binding. For example, {3,7} reads as "3,7" and null reads as an
        /// empty string.
        /// </summary>
        public string GroupsText {
            get
            {
                if (this.Groups == null) { return String.Empty; }
                return String.Join(",", this.Groups);
            }
            set
            {
                if (String.Equals(this.GroupsText, value, StringComparison.Ordinal)) { return; }

                // Entries that do not parse are dropped. For example, "3, x,,7" splits into "3", "
                // x" and "7"; the default TryParse style accepts the surrounding whitespace, so
                // this gives {3,7}. Text with no number, such as "abc", gives null, so every group
                // is shown.
                var splits = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var groups = new List<int>();
                foreach (var split in splits)
                {
                    if(Int32.TryParse(split, out int group))
                    {
                        groups.Add(group);
                    }
                }
                if (groups.Count > 0)
                {
                    this.Groups = groups.ToArray();
                }
                else
                {
                    this.Groups = null;
                }
                // If Groups was already null and the text held no number, the Groups setter
                // returns early. Raising these here makes the box re-read the normalised text, so
                // "abc" shows as "".
                this.OnPropertyChanged("Title");
                this.OnPropertyChanged("GroupsText");
            } 
        }

        public string Title {
            get
            {
                // Localised window title followed by the group list, e.g. the title text, then " :
                // 3,7".
                return strings.Get("workplan.schedule.window_title") + " : " + GroupsText;
            }
        }

        /// <summary>
        /// Fetch sets this to null first and to a new collection last.
        /// </summary>
        public ObservableCollection<IAppointment> Appointments
        {
            get
            {
                return this.appointments;
            }

            set
            {
                if (object.Equals(this.appointments, value))
                {
                    return;
                }

                this.appointments = value;
                this.OnPropertyChanged("Appointments");
            }
        }

        public ObservableCollection<IResourceType> ResourceTypes
        {
            get
            {
                return this.resourceTypes;
            }

            set
            {
                if (object.Equals(this.resourceTypes, value))
                {
                    return;
                }

                this.resourceTypes = value;
                this.OnPropertyChanged("ResourceTypes");
            }
        }

        public ObservableCollection<GroupDescription> GroupDescriptions
        {
            get
            {
                return this.groupDescriptions;
            }

            set
            {
                if (object.Equals(this.groupDescriptions, value))
                {
                    return;
                }

                this.groupDescriptions = value;
                this.OnPropertyChanged("GroupDescriptions");
            }
        }

        public IDictionary<IAppointment, WorkPlanRow> RowByAppointment
        {
            get
            {
                return this.rowByAppointment;
            }

            set
            {
                if (object.Equals(this.rowByAppointment, value))
                {
                    return;
                }

                this.rowByAppointment = value;
                this.OnPropertyChanged("RowByAppointment");
            }
        }

        public IDictionary<int, Style> StyleByAppRef
        {
            get
            {
                return this.styleByAppRef;
            }

            set
            {
                if (object.Equals(this.styleByAppRef, value))
                {
                    return;
                }

                this.styleByAppRef = value;
                this.OnPropertyChanged("StyleByAppRef");
            }
        }

        /// <summary>
        /// Unlike the other three delegates, this one is public. It gives the reference used as an
        /// appointment's subject number and as its StyleByAppRef key.
        /// </summary>
        public Func<WorkPlanRow, int> GetAppRef
        {
            get
            {
                return this.getAppRef;
            }

            set
            {
                if (object.Equals(this.getAppRef, value))
                {
                    return;
                }

                this.getAppRef = value;
                this.OnPropertyChanged("GetAppRef");
            }
        }

        #endregion //public properties

        #region Constructors

        public WorkPlanScheduleViewModel(ISelection selection, IWorkPlanDbSource workPlanDbSource, 
            IFactory<UniTDbContext> uniTDbContextFactory,
            IOrderNameSource orderNameSource, 
            IEmployeeNameSource employeeNameSource,
            IStringProvider strings)
        {
            this.selection = selection;
            this.workPlanDbSource = workPlanDbSource;
            this.uniTDbContextFactory = uniTDbContextFactory;
            this.orderNameSource = orderNameSource;
            this.employeeNameSource = employeeNameSource;
            this.strings = strings;

            // Created before any Fetch, which clears or adds to them but never replaces them.
            this.RowByAppointment = new Dictionary<IAppointment, WorkPlanRow>();
            this.StyleByAppRef = new Dictionary<int, Style>();

            OneTimeSetup();

            // The schedule starts on the active selection's single group and its date. No rows are
            // read until Fetch is called.
            this.Groups = new int[] { this.selection.ActiveSelection.GroupRef };
            this.CurrentDate = this.selection.ActiveSelection.Date;
        }

        private void OneTimeSetup()
        {
            // In Employee mode, groups are employees and appointments are orders; Order mode swaps
            // the two. Any other mode throws, so the constructor fails.
            if (this.selection.GroupMode == GroupMode.Employee)
            {
                this.getGroupRef = wpr => wpr.WorkPlan.EmployeeRef;
                this.getGroupName = employeeRef => this.employeeNameSource.GetName(employeeRef);
                this.GetAppRef = wpr => wpr.WorkPlan.OrderRef;
                this.getAppName = orderRef => this.orderNameSource.GetName(orderRef);
            }
            else if (this.selection.GroupMode == GroupMode.Order)
            {
                this.getGroupRef = wpr => wpr.WorkPlan.OrderRef;
                this.getGroupName = orderRef => this.orderNameSource.GetName(orderRef);
                this.GetAppRef = wpr => wpr.WorkPlan.EmployeeRef;
                this.getAppName = employeeRef => this.employeeNameSource.GetName(employeeRef);
            }
            else
            {
                throw new Exception("IGroupSelection is neither an IOrderGroupSelection nor an IEmployeeGroupSelection. Peculiar.");
            }
        }

        #endregion Constructors

        #region public methods

        /// <summary>
        /// Rebuilds all schedule data for the given dates. Only the date parts of startDate and
        /// endDate are passed on.
        /// </summary>
        public void Fetch(DateTime startDate, DateTime endDate)
        {
            // Nulling first makes bound controls drop the old data before the new rows are read.
            this.Appointments = null;
            this.GroupDescriptions = null;
            this.ResourceTypes = null;

            // Filter handed to GetRows. With Groups set, it keeps rows whose employee or order
            // reference, by mode, is in Groups.
            Expression<Func<WorkPlanRow, bool>> where = null;

            if (this.Groups != null)
            {
                if (this.selection.GroupMode == GroupMode.Employee)
                {
                    where = wpr => Groups.Contains(wpr.WorkPlan.EmployeeRef);
                }
                else if (this.selection.GroupMode == GroupMode.Order)
                {
                    where = wpr => Groups.Contains(wpr.WorkPlan.OrderRef);
                }
            }
            else
            {
                where = wpr => true;
            }

            // Disposed when Fetch ends, after the rows' work plans below have been read.
            using var workPlanDb = this.workPlanDbSource.CreateWorkPlanDb();
            // The database must be opened before GetRows. ToList reads every row while the
            // connection is still open.
            workPlanDb.Open();
            var dataList = workPlanDb.GetRows(startDate.Date, endDate.Date, where).ToList();

            // The groups shown are Groups itself or, when it is null, the distinct references
            // found in the rows. For example, rows for employees 5, 5 and 9 give groups 5 and 9.
            // With no rows and Groups null, no group resources are made.
            IEnumerable<int> mainGroupList = this.Groups;
            if (this.selection.GroupMode == GroupMode.Employee)
            {
                if (mainGroupList == null)
                {
                    mainGroupList = dataList.Select(wpr => wpr.WorkPlan.EmployeeRef).Distinct().ToList();
                }
            }
            else if (this.selection.GroupMode == GroupMode.Order)
            {
                if (mainGroupList == null)
                {
                    mainGroupList = dataList.Select(wpr => wpr.WorkPlan.OrderRef).Distinct().ToList();
                }
            }

            var resourceTypes = new List<IResourceType>();
            var groupDescriptions = new List<GroupDescription>();

            var mainGroupResourceBy = new Dictionary<int, IResource>();

            //Setup groups
            var mainGroupResourceType = new ResourceType("Group");

            var mainGroupResourceGroupDescription = new ResourceGroupDescription();
            // This must match the name given to the ResourceType above, so that ScheduleView
            // groups appointments by these resources.
            mainGroupResourceGroupDescription.ResourceType = "Group";
            groupDescriptions.Add(mainGroupResourceGroupDescription);

            // Distinct, so a GroupsText such as "3,3" gives group 3 once.
            foreach (var group in mainGroupList.Distinct())
            {
                // The resource name is the reference followed by its display name, e.g. "5 " plus
                // the name of employee 5.
                var resource = new Resource(group.ToString() + " " + this.getGroupName(group));
                mainGroupResourceType.Resources.Add(resource);
                mainGroupResourceBy.Add(group, resource);
            }
            resourceTypes.Add(mainGroupResourceType);

            //We'll use this map to map each created appointment to a PlanRow later on
            var appointments = new List<IAppointment>();
            // Cleared rather than replaced, so anyone holding this dictionary sees the new
            // contents; no PropertyChanged is raised for it.
            this.RowByAppointment.Clear();
            ColorConverter colorConverter = new ColorConverter();
            // One context serves the whole loop and is used only for colour lookups.
            using (UniTDbContext uniTContext = this.uniTDbContextFactory.Create())
            {
                foreach (var wpr in dataList)
                {
                    int group = this.getGroupRef(wpr);
                    int appref = this.GetAppRef(wpr);
                    // A row whose group reference is 0 gets no appointment, even if 0 is listed in
                    // Groups. So does a row whose group has no resource.
                    if (group == 0) { continue; }
                    if (!mainGroupResourceBy.ContainsKey(group)) { continue; }

                    //Telerik doesn't allow arbitrary data in the resources, they are intialized from an IAppointment only containing
                    // scheduling data and a list of IResource: fine.
                    // IResources only take strings as names (ok) and arbitrary objects as "content" which completely breaks the databinding, as the content objects then have no properties ""Binding" to
                    // prefered.

                    if (!this.StyleByAppRef.ContainsKey(appref))
                    {
                        // Runs at most once per appref. StyleByAppRef is never cleared, so a
                        // colour read once is reused by every later Fetch. The colours belong to
                        // employees, so only in Order mode, where the appref is an employee, is
                        // one looked up.
                        var empClr = this.selection.GroupMode == GroupMode.Order ? uniTContext.WorkPlanEmployeeColors.Where(ec => ec.EmployeeRef == appref).FirstOrDefault() : null;
                        Color clr;
                        if (empClr != null)
                        {
                            // The stored code is parsed by the WPF ColorConverter; for example,
                            // "#FF0000" gives red.
                            clr = (Color)colorConverter.ConvertFrom(empClr.ColorCode);
                        }
                        else
                        {
                            // Used for every new appref in Employee mode, and for employees with
                            // no colour row.
                            clr = Colors.LightSkyBlue;
                        }
                        // The appointment background fades from the chosen colour to WhiteSmoke,
                        // top to bottom, since the angle is 90 degrees.
                        var newStyle = new Style(typeof(AppointmentItem))
                        {
                            Setters = { new Setter(System.Windows.Controls.Control.BackgroundProperty, new LinearGradientBrush(clr, Colors.WhiteSmoke, 90)) }
                        };
                        this.StyleByAppRef.Add(appref, newStyle);
                    }

                    // The day comes from Date alone; only the time-of-day parts of FromTime and
                    // ToTime are used.
                    var start = wpr.Date.Date;
                    var end = wpr.Date.Date;
                    var startTime = wpr.FromTime.TimeOfDay;
                    var endTime = wpr.ToTime.TimeOfDay;
                    // A zero-length row is shown as one hour, e.g. 08:00–08:00 becomes
                    // 08:00–09:00. At 23:30 the end becomes 00:30 on the next day, because the
                    // added TimeSpan passes 24 hours.
                    if (endTime.Subtract(startTime) == TimeSpan.Zero)
                    {
                        endTime = startTime.Add(TimeSpan.FromHours(1));
                    }
                    var appStart = start.Add(startTime);
                    var appEnd = end.Add(endTime);

                    var app = new Appointment
                    {
                        Start = appStart,
                        End = appEnd,
                        Subject = appref + " " + this.getAppName(appref),
                        Body = wpr.WorkPlan.Description,
                    };
                    // Each appointment has exactly one resource, its group's, which places it in
                    // that group's row of the schedule.
                    app.Resources.Add(mainGroupResourceBy[group]);
                    // Keyed by the appointment object itself; each appointment is new, so keys
                    // never collide.
                    this.RowByAppointment.Add(app, wpr);
                    appointments.Add(app);
                }
            }
            // Published only after RowByAppointment is complete, so a handler reacting to
            // Appointments finds every appointment in the map. Resources and group descriptions
            // come first, so the appointments arrive with their groups already in place.
            this.ResourceTypes = new ObservableCollection<IResourceType>(resourceTypes);
            this.GroupDescriptions = new ObservableCollection<GroupDescription>(groupDescriptions);
            this.Appointments = new ObservableCollection<IAppointment>(appointments);
        }

        #endregion public methods

        #region INotifyPropertyChanged members
        /// <summary>
        /// Reads the event into a local once, so a handler removed between the null check and the
        /// call cannot cause a call through null.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //INotifyPropertyChanged members
    }
}
