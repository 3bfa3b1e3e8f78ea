/*
 * Keeps each property's value in a dictionary keyed by the calling property's name, so derived
 * rows write Get/Set pairs with no backing fields. Set compares the new value with the stored one.
 * Only a real change stores it, marks the row changed and notifies listeners.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Data.Main
{
    /// <summary>
    /// A grid row that keeps its values by property name: a new value marks the row changed and
    /// notifies the grid.
    /// </summary>
    public abstract class ViewRow : IIsChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual bool IsChanged { get; set; }

        protected T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            // A name that was never set reads as default(T), e.g. 0 for int, so an unset property
            // looks the same as one set to its default.
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        protected void Set<T>(T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(Get<T>(name), value))
                return;

            values[name] = value;
            // IsChanged is virtual, so a derived row's override also runs on every change.
            IsChanged = true;
            OnPropertyChanged(name);
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
