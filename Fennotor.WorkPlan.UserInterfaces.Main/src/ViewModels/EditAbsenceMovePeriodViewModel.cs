using System;
using System.ComponentModel;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The view model used by the "EditAbsenceMovePeriodView"
    /// </summary>
    public class EditAbsenceMovePeriodViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The defaults constructor for this class
        /// </summary>
        public EditAbsenceMovePeriodViewModel()
        {
        }

        /// <summary>
        /// The activity this period should be moved to
        /// </summary>
        private int hourActivityRef;

        /// <summary>
        /// Gets or sets the HourActivityRef (the activity this period should be moved to)
        /// </summary>
        public int HourActivityRef
        {
            get { return hourActivityRef; }
            set
            {
                // Setting the current value again raises nothing, so bound editors are not
                // refreshed needlessly.
                if (hourActivityRef == value)
                    return;

                hourActivityRef = value;
                // The name must match the property exactly, or bound screens will not refresh.
                this.OnPropertyChanged("HourActivityRef");
            }
        }

        /// <summary>
        /// The date where the period starts
        /// </summary>
        private DateTime fromDate;

        /// <summary>
        /// Gets or sets the date where the move starts
        /// </summary>
        public DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                if (this.fromDate == value)
                    return;

                fromDate = value;
                this.OnPropertyChanged("FromDate");
            }
        }

        /// <summary>
        /// The date where the period ends
        /// </summary>
        private DateTime toDate;

        /// <summary>
        /// Gets or sets the date where the move ends
        /// </summary>
        public DateTime ToDate
        {
            get { return toDate; }
            set
            {
                // DateTime equality compares ticks only, so a value differing just in Kind raises
                // no change.
                if (this.toDate == value)
                    return;

                toDate = value;
                this.OnPropertyChanged("ToDate");
            }
        }

        /// <summary>
        /// The attribute targets the event's hidden delegate field, so subscribed screens are left
        /// out if this object is serialized.
        /// </summary>
        [field: NonSerializedAttribute()]
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property that was changed.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, a change is simply not announced.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
