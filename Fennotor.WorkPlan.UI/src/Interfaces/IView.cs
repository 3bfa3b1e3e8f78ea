namespace Fennotor.WorkPlan.UI.Interfaces
{
	/// <summary>
	/// Marker for views; each view interface derives from it.
	/// </summary>
	public interface IView
	{
	}
}
