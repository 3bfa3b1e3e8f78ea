// Stands in for the Telerik UI for WPF schedule view: the control, its view definitions, appointments,
// resources, grouping and style selection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    public class RadScheduleView : Control
    {
        public static readonly DependencyProperty AppointmentsSourceProperty = DependencyProperty.Register(
            "AppointmentsSource", typeof(IEnumerable), typeof(RadScheduleView));

        public static readonly DependencyProperty ResourceTypesSourceProperty = DependencyProperty.Register(
            "ResourceTypesSource", typeof(IEnumerable), typeof(RadScheduleView));

        public static readonly DependencyProperty GroupDescriptionsSourceProperty = DependencyProperty.Register(
            "GroupDescriptionsSource", typeof(IEnumerable), typeof(RadScheduleView));

        public static readonly DependencyProperty CurrentDateProperty = DependencyProperty.Register(
            "CurrentDate", typeof(DateTime), typeof(RadScheduleView),
            new FrameworkPropertyMetadata(DateTime.Today, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangePropertyChanged));

        public event EventHandler VisibleRangeChanged;
        /// <summary>
        /// These three events are never raised in this stub, unlike Telerik, where the schedule
        /// view raises them before the user creates, deletes or edits an appointment and lets a
        /// handler cancel the action.
        /// </summary>
        public event EventHandler<AppointmentCreatingEventArgs> AppointmentCreating;
        public event EventHandler<AppointmentDeletingEventArgs> AppointmentDeleting;
        public event EventHandler<AppointmentEditingEventArgs> AppointmentEditing;

        public ObservableCollection<ViewDefinitionBase> ViewDefinitions { get; } = new ObservableCollection<ViewDefinitionBase>();

        public StyleSelector AppointmentStyleSelector { get; set; }

        public IEnumerable AppointmentsSource
        {
            get { return (IEnumerable)GetValue(AppointmentsSourceProperty); }
            set { SetValue(AppointmentsSourceProperty, value); }
        }

        public IEnumerable ResourceTypesSource
        {
            get { return (IEnumerable)GetValue(ResourceTypesSourceProperty); }
            set { SetValue(ResourceTypesSourceProperty, value); }
        }

        public IEnumerable GroupDescriptionsSource
        {
            get { return (IEnumerable)GetValue(GroupDescriptionsSourceProperty); }
            set { SetValue(GroupDescriptionsSourceProperty, value); }
        }

        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set { SetValue(CurrentDateProperty, value); }
        }

        /// <summary>
        /// The day of the current date: this plain view has no view switching, so the day view
        /// stays the active one.
        /// </summary>
        public DateSpan VisibleRange => new DateSpan(CurrentDate.Date, CurrentDate.Date.AddDays(1));

        private static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (RadScheduleView)d;
            view.VisibleRangeChanged?.Invoke(view, EventArgs.Empty);
        }
    }

    public class DayViewDefinition : ViewDefinitionBase
    {
    }

    public class WeekViewDefinition : ViewDefinitionBase
    {
    }

    public class MonthViewDefinition : ViewDefinitionBase
    {
    }

    public class TimelineViewDefinition : ViewDefinitionBase
    {
    }

    /// <summary>
    /// Has no style of its own; a derived selector picks one.
    /// </summary>
    public class OrientedAppointmentItemStyleSelector : StyleSelector
    {
        public virtual Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition) => null;
    }

    /// <summary>
    /// Groups appointments by their resource of the named resource type.
    /// </summary>
    public class ResourceGroupDescription : GroupDescription
    {
        public string ResourceType { get; set; }

        public override object GroupNameFromItem(object item, int level, CultureInfo culture) =>
            (item as Appointment)?.Resources.FirstOrDefault(r => r.ResourceType == ResourceType)?.ResourceName;
    }

    public class AppointmentCreatingEventArgs : CancelEventArgs
    {
    }

    public class AppointmentDeletingEventArgs : CancelEventArgs
    {
    }

    public class AppointmentEditingEventArgs : CancelEventArgs
    {
    }
}

namespace Telerik.Windows.Controls.ScheduleView
{
    public abstract class ViewDefinitionBase : DependencyObject
    {
        public TimeSpan DayStartTime { get; set; } = TimeSpan.Zero;
        public TimeSpan DayEndTime { get; set; } = TimeSpan.FromDays(1);
    }

    public class DateSpan
    {
        public DateSpan(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }
        public DateTime End { get; }
    }

    public class AppointmentItem : ContentControl
    {
    }

    /// <summary>
    /// Declares no members in this stub, unlike Telerik, whose IAppointment carries start, end,
    /// subject and resources.
    /// </summary>
    public interface IAppointment
    {
    }

    public class Appointment : IAppointment
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public IList<IResource> Resources { get; } = new List<IResource>();
    }

    public interface IResource
    {
        string ResourceName { get; }
        string ResourceType { get; }
    }

    public class Resource : IResource
    {
        public Resource(string resourceName)
        {
            ResourceName = resourceName;
        }

        public string ResourceName { get; }
        public string ResourceType { get; internal set; }
    }

    public interface IResourceType
    {
    }

    /// <summary>
    /// A resource added to the type takes the type's name.
    /// </summary>
    public class ResourceType : IResourceType
    {
        public ResourceType(string name)
        {
            Resources = new ResourceCollection(name);
        }

        public ResourceCollection Resources { get; }
    }

    public class ResourceCollection : Collection<Resource>
    {
        private readonly string resourceType;

        internal ResourceCollection(string resourceType)
        {
            this.resourceType = resourceType;
        }

        protected override void InsertItem(int index, Resource item)
        {
            item.ResourceType = resourceType;
            base.InsertItem(index, item);
        }
    }
}
