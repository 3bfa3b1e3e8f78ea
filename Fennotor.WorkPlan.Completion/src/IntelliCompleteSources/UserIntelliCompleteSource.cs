/*
 * Looks up users in the administration database for type-ahead completion by matching the key
 * against the user id, exactly or as text, and against the name. It returns at most the requested
 * count.
 */
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Completion.IntelliCompleteSources
{
    /// <summary>
    /// Suggests users from the administration database by id or name; no active filter is applied.
    /// </summary>
    public class UserIntelliCompleteSource : CachingIntelliCompleteSource
    {
        private IConnectionFactory connectionFactory;

        public UserIntelliCompleteSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        protected override IEnumerable<IntelliCompleteItem> DoQuery(string key, int maxResults, IntelliCompleteContext context)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                var id = int.TryParse(key, out var parsed) ? parsed : -1;
                // The key is wrapped in % on both sides without escaping, so a % or _ typed by the
                // user acts as a LIKE wildcard.
                var searchText = string.Format(@"%{0}%", key);
                var sql = @"
SELECT TOP (@MaxResults)
       ID AS [Key],
       Name AS Description
FROM uniadmin..adm_User
WHERE (ID = @Key OR CAST(ID AS VARCHAR(MAX)) LIKE @SearchText OR Name LIKE @SearchText);";

                // The query has no ORDER BY, so when more rows match than maxResults, which ones
                // TOP keeps is not fixed.
                return connection.Query<IntelliCompleteItem>(sql, new { MaxResults = maxResults, Key = id, SearchText = searchText }).ToList();
            }
        }
    }
}
