/*
 * Contract for a factory that creates a view of type T.
 */
namespace Fennotor.WorkPlan.UI.Interfaces
{
	public interface IViewFactory<T> where T : IView
	{
		T CreateView();
	}
}
