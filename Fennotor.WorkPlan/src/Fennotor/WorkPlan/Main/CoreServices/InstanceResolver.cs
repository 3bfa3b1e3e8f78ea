/*
 * Adapts the container to the non-generic IInstanceResolver, so code holding only a Type can
 * resolve registered services; an unknown type raises SimpleInjector's resolution exception.
 */
using Fennotor.WorkPlan.Injection;
using SimpleInjector;
using System;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    class InstanceResolver : IInstanceResolver
    {
        private Container container;

        public InstanceResolver(Container container)
        {
            this.container = container;
        }

        public object GetInstance(Type type)
        {
            return container.GetInstance(type);
        }
    }
}
