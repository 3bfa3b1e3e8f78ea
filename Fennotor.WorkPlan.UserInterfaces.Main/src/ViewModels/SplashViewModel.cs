/*
 * Supplies bindable text of the form "Version {ProjectVersion.FullVersion}", along with standard
 * property-change notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    public class SplashViewModel : INotifyPropertyChanged
    {
	    public string VersionString
	    {
		    // This is the ProjectVersion constant, not read from the assembly.
		    get { return $"Version {ProjectVersion.FullVersion}"; }
	    }

	    [field: NonSerialized]
	    public event PropertyChangedEventHandler PropertyChanged;

	    /// <summary>
	    /// When called with no argument from inside a property, the compiler fills propertyName
	    /// with that property's name.
	    /// </summary>
	    public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	    {
		    // The null-conditional call skips raising when no handler has subscribed.
		    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	    }
	}
}
