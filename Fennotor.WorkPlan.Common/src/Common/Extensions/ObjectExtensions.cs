using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Common.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The object's public readable properties by name, as the default value rules read them.
        /// </summary>
        public static IDictionary<string, object> ToFieldDictionary(this object obj)
        {
            return obj.GetType().GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(obj, null));
        }
    }
}
