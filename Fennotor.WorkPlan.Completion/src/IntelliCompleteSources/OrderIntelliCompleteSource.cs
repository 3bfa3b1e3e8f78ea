/*
 * Suggests open orders by order number or comment text. When the require_order_seller_link setting
 * is on and the user is not an admin, results are limited to orders whose first seller is the
 * current user or one of that user's subordinates.
 */
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Completion.IntelliCompleteSources
{
    public class OrderIntelliCompleteSource : CachingIntelliCompleteSource
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly ISettingsRepository settings;
        private readonly IUniAccessInfo uniAccessInfo;
        private readonly IUniLoginInfo uniLoginInfo;

        public OrderIntelliCompleteSource(IConnectionFactory connectionFactory, 
            ISettingsRepository settings,
            IUniAccessInfo uniAccessInfo,
            IUniLoginInfo uniLoginInfo)
        {
            this.connectionFactory = connectionFactory;
            this.settings = settings;
            this.uniAccessInfo = uniAccessInfo;
            this.uniLoginInfo = uniLoginInfo;
        }

        protected override IEnumerable<IntelliCompleteItem> DoQuery(string key, int maxResults, IntelliCompleteContext context)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // Non-numeric keys become -1 for the exact-number test, while "%key%" drives
                // substring matches on number and comments.
                var id = int.TryParse(key, out var parsed) ? parsed : -1;
                var searchText = string.Format(@"%{0}%", key);
                var conditions = new List<string>();
                // Stays 0 when no seller restriction applies; the parameter is then sent but not
                // referenced by the SQL.
                var userId = 0;

                if (settings.GetBool(@"workplan.require_order_seller_link") && !uniAccessInfo.IsAdmin)
                {
                    userId = uniLoginInfo.UserId;
                    // The allowed users are the current user plus every SubordinateUserRef linked
                    // directly to them as supervisor, one level deep.
                    conditions.Add(@"EXISTS(SELECT * FROM c..Selger WHERE Nr = o.Selgernr1 AND Bruker_ID IN (SELECT @UserId UNION ALL SELECT SubordinateUserRef FROM t.[WorkPlan].[SupervisorUserLinks] WHERE SupervisorUserRef = @UserId))");
                }

                var conditionsText = conditions.Count == 0 ? string.Empty : (@" AND " + string.Join(" AND ", conditions));

                var sql = 
@"
SELECT TOP (@MaxResults)
       o.Ordrenr AS [Key],
       o.Kommentarer AS Description
FROM c..ORDRE AS o
WHERE (o.Ordrenr = @Key OR CAST(o.Ordrenr AS VARCHAR(MAX)) LIKE @SearchText OR o.Kommentarer LIKE @SearchText)
  AND ISNULL(o.ms_avsluttet, 0) = 0 " + conditionsText + ";";

                // ToList runs the query before the using block closes the connection.
                return connection.Query<IntelliCompleteItem>(sql, new { MaxResults = maxResults, Key = id, SearchText = searchText, UserId = userId }).ToList();
            }
        }
    }
}
