/*
 * Suggests active hour activities by number or name, and, when the context carries an order
 * reference, narrows them by that order's activity inclusion settings. The order filter is
 * appended as an extra AND clause to the base query.
 */
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Completion.IntelliCompleteSources
{
    public class HourActivityIntelliCompleteSource : CachingIntelliCompleteSource
    {
        private readonly IConnectionFactory connectionFactory;

        public HourActivityIntelliCompleteSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        protected override IEnumerable<IntelliCompleteItem> DoQuery(string key, int maxResults, IntelliCompleteContext context)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // Non-numeric keys become -1 for the exact-ID test, while @Name wraps the key in %
                // wildcards for substring matches.
                var id = int.TryParse(key, out var parsed) ? parsed : -1;
                var searchText = string.Format(@"%{0}%", key);
                var conditions = new List<string>();

                #region Order hour activity link logic

                // Inclusion mode 0 or null on the order link treats OrderHourActivityInclusions as
                // an exclusion list; any other mode treats it as the only allowed activities.
                // Without a matching OrderLink row neither branch holds, so nothing is suggested.
                if (context != null && context.OrderRef.HasValue)
                {
                    conditions.Add(@"(
    (EXISTS(SELECT * FROM t..OrderLink AS ol1 WHERE ol1.OrderRef = @OrderRef AND ISNULL(ol1.HourActivityInclusionMode,0) = 0) AND NOT EXISTS(SELECT * FROM t..OrderHourActivityInclusions AS ohai1 WHERE OrderRef = @OrderRef AND ohai1.HourActivityRef = a.ActivityID))
 OR (EXISTS(SELECT * FROM t..OrderLink AS ol1 WHERE ol1.OrderRef = @OrderRef AND ISNULL(ol1.HourActivityInclusionMode,0) <> 0) AND EXISTS(SELECT * FROM t..OrderHourActivityInclusions AS ohai1 WHERE OrderRef = @OrderRef AND ohai1.HourActivityRef = a.ActivityID))
 )");
                }

                #endregion

                // Yields an empty string when no condition applies, leaving the base query
                // unchanged.
                var conditionsText = conditions.Count == 0 ? string.Empty : (@" AND " + string.Join(" AND ", conditions));

                var sql =
@"
SELECT a.ActivityID AS [Key], a.ActivityName AS Description
FROM t..Activities AS a
WHERE (a.ActivityID = @Id OR CAST(a.ActivityID AS VARCHAR(MAX)) LIKE @Name OR a.ActivityName LIKE @Name)
    AND ISNULL(a.NotActive, 0) = 0" + conditionsText + ";";

                return connection.Query<IntelliCompleteItem>(sql, new { Id = id, Name = searchText, OrderRef = context?.OrderRef });
            }
        }
    }
}
