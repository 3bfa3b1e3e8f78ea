using System.Collections.Generic;

namespace Fennotor.WorkPlan.Controls
{
    /// <summary>
    /// Lookup source for completion: at most maxResults items matching key, optionally narrowed
    /// by context.
    /// </summary>
    public interface IIntelliCompleteSource
    {
        IEnumerable<IntelliCompleteItem> Query(string key, int maxResults, IntelliCompleteContext context);
    }
}
