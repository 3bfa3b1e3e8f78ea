/*
 * Resolves a view of type T from the container on each CreateView call; whether each call yields a
 * new view depends on how T is registered.
 */
using Fennotor.WorkPlan.UI.Interfaces;
using SimpleInjector;

namespace Fennotor.WorkPlan.Main.Factories
{
    internal class ViewFactory<T> : IViewFactory<T>
        where T : class, IView
    {
        private Container container;

        public ViewFactory(Container container)
        {
            this.container = container;
        }

        public T CreateView()
        {
            return container.GetInstance<T>();
        }
    }
}
