// Stands in for the Omu.ValueInjecter library: InjectFrom<T> and LoopInjection, which hands each
// public property of the source to Execute to be copied onto the target by reflection.
using System.Reflection;
using Omu.ValueInjecter.Injections;

namespace Omu.ValueInjecter.Injections
{
    public abstract class LoopInjection
    {
        internal void Map(object source, object target)
        {
            foreach (var sp in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (sp.CanRead && sp.GetIndexParameters().Length == 0)
                    Execute(sp, source, target);
            }
        }

        protected abstract void Execute(PropertyInfo sp, object source, object target);
    }
}

namespace Omu.ValueInjecter
{
    public static class StaticValueInjecter
    {
        /// <summary>
        /// Returns the target, filled from each source in turn.
        /// </summary>
        public static object InjectFrom<T>(this object target, params object[] source) where T : LoopInjection, new()
        {
            foreach (var s in source)
                new T().Map(s, target);
            return target;
        }
    }
}
