/*
 * Resolves a T from the container on each Create call, so T's registered lifestyle decides whether
 * callers get a new or a shared instance; serves as the fallback IFactory<T>.
 */
using SimpleInjector;

namespace Fennotor.WorkPlan.Main.Factories
{
    internal class Factory<T> : IFactory<T>
        where T : class
    {
        private Container container;

        public Factory(Container container)
        {
            this.container = container;
        }

        public T Create()
        {
            return container.GetInstance<T>();
        }
    }
}
