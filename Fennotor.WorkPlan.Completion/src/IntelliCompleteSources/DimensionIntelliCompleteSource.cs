/*
 * Suggests active dimension entries of one dimension type, matching the typed key by exact number
 * or by substring in number or name.
 */
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Controls;
using Fennotor.WorkPlan.Injection;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Completion.IntelliCompleteSources
{
    /// <summary>
    /// Kept out of the automatic scan because its constructor needs a dimension type;
    /// SharedCompletionSources builds Dim1 to Dim10 directly.
    /// </summary>
    [NoAutoRegistration]
    public class DimensionIntelliCompleteSource : CachingIntelliCompleteSource
    {
        private IConnectionFactory connectionFactory;
        private int dimType;

        public DimensionIntelliCompleteSource(IConnectionFactory connectionFactory, int dimType)
        {
            this.connectionFactory = connectionFactory;
            this.dimType = dimType;
        }

        protected override IEnumerable<IntelliCompleteItem> DoQuery(string key, int maxResults, IntelliCompleteContext context)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // A non-numeric key such as "ab" becomes -1, so the exact-number test still
                // receives an int.
                var id = int.TryParse(key, out var parsed) ? parsed : -1;
                // Key "12" becomes "%12%", matching any number or name containing 12.
                var searchText = string.Format(@"%{0}%", key);
                var sql = @"
SELECT TOP (@MaxResults)
       DimTall AS [Key],
       Navn AS Description
FROM y..Dimensjon
WHERE DimType = @DimType
  AND (DimTall = @Key OR CAST(DimTall AS VARCHAR(MAX)) LIKE @SearchText OR Navn LIKE @SearchText)
  AND ISNULL(Ended,0) = 0;";

                // ToList runs the query before the using block closes the connection.
                return connection.Query<IntelliCompleteItem>(sql, new { DimType = dimType, MaxResults = maxResults, Key = id, SearchText = searchText }).ToList();
            }

        }
    }
}
