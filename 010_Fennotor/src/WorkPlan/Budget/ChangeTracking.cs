using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Budget
{
    /// <summary>
    /// An item that knows whether it was edited since it was loaded or saved.
    /// </summary>
    internal interface IIsChanged
    {
        bool IsChanged { get; set; }
    }

    internal static class ChangeTrackingExtensions
    {
        public static IEnumerable<T> GetChanges<T>(this IEnumerable<T> items) where T : IIsChanged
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
