using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    public class SplashViewModel : INotifyPropertyChanged
    {
	    public string VersionString
	    {
		    // This is a fixed literal, not read from the assembly, so it must be edited here to
		    // show a new version.
		    get { return $"Version 2.13.5"; }
	    }

	    [field: NonSerialized]
	    public event PropertyChangedEventHandler PropertyChanged;

	    public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	    {
		    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	    }
	}
}
