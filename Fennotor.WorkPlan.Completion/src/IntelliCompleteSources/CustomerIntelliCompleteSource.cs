/*
 * Looks up customers for type-ahead completion by matching the typed key against the account
 * number, exactly or as text, and against the linked name. It returns only rows not flagged
 * inactive, capped at the requested count.
 */
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Completion.IntelliCompleteSources
{
    /// <summary>
    /// Suggests active customers by account number or name.
    /// </summary>
    public class CustomerIntelliCompleteSource : CachingIntelliCompleteSource
    {
        private readonly IConnectionFactory connectionFactory;

        public CustomerIntelliCompleteSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        protected override IEnumerable<IntelliCompleteItem> DoQuery(string key, int maxResults, IntelliCompleteContext context)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // A key that does not parse becomes -1, so only the LIKE matches apply. For key
                // "12", the exact match finds account 12 and the LIKE finds accounts such as 312.
                var id = int.TryParse(key, out var parsed) ? parsed : -1;
                var searchText = string.Format(@"%{0}%", key);
                // The LEFT JOIN keeps customers with no name row; they can still match by account
                // number and come back with a null description.
                var sql = @"
SELECT TOP (@MaxResults)
       deb.Kontonr AS [Key],
       cn.Name AS Description
FROM c..DEBITOR AS deb
LEFT JOIN c..c_Name AS cn ON cn.ID = deb.NameID
WHERE (deb.Kontonr = @Key OR CAST(deb.Kontonr AS VARCHAR(MAX)) LIKE @SearchText OR cn.Name LIKE @SearchText)
  AND ISNULL(deb.Ikke_Aktiv, 0) = 0;";

                return connection.Query<IntelliCompleteItem>(sql, new { MaxResults = maxResults, Key = id, SearchText = searchText }).ToList();
            }
        }
    }
}
