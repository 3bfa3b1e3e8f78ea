using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Common.Extensions
{
    /// <summary>
    /// An item that knows whether it was changed since its changes were last accepted.
    /// </summary>
    public interface IIsChanged
    {
        bool IsChanged { get; set; }
    }

    public static class ChangeTrackingExtensions
    {
        public static List<T> GetChanges<T>(this IEnumerable<T> items) where T : IIsChanged
        {
            return items.Where(item => item.IsChanged).ToList();
        }

        public static void AcceptChanges<T>(this IEnumerable<T> items) where T : IIsChanged
        {
            foreach (var item in items)
                item.IsChanged = false;
        }
    }
}
