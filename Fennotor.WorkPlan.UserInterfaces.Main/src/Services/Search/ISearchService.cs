/*
 * Offers the criteria a search may use, and runs a search over a set of them.
 */
using System.Collections.Generic;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Services.Search
{
    public interface ISearchService
    {
        IEnumerable<SearchCriteria> GetAvailableCriteria();
        IEnumerable<SearchResult> Search(IEnumerable<SearchCriteria> searchCriteria);
    }
}
