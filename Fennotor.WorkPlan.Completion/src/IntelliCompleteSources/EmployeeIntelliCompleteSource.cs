/*
 * Looks up employees for type-ahead completion by matching the key against the employee number,
 * exactly or as text, and against the linked name. It returns at most the requested count.
 */
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Completion.IntelliCompleteSources
{
    /// <summary>
    /// Suggests employees by number or name, limited to those without a nonzero status.
    /// </summary>
    public class EmployeeIntelliCompleteSource : CachingIntelliCompleteSource
    {
        private IConnectionFactory connectionFactory;

        public EmployeeIntelliCompleteSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        protected override IEnumerable<IntelliCompleteItem> DoQuery(string key, int maxResults, IntelliCompleteContext context)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // A key that does not parse gives -1, leaving only the LIKE matches. A null key
                // yields the pattern %%, which matches every non-null number.
                var id = int.TryParse(key, out var parsed) ? parsed : -1;
                var searchText = string.Format(@"%{0}%", key);
                // An employee is dropped once any details row has a nonzero status. Employees with
                // no details row, or with only a NULL status, stay in.
                var sql = @"
SELECT TOP (@MaxResults)
    tle.EmployeeNumber AS [Key],
    cn.Name AS Description
FROM c..tl_Employee AS tle
LEFT JOIN c..c_Name AS cn ON cn.ID = tle.NameID
WHERE (tle.EmployeeNumber = @Key OR CAST(tle.EmployeeNumber AS VARCHAR(MAX)) LIKE @SearchText OR cn.Name LIKE @SearchText)
  AND NOT EXISTS (SELECT * FROM y..LN_EmployeeDetails WHERE EmpNo = tle.EmployeeNumber AND EmpStatus <> 0);";

                return connection.Query<IntelliCompleteItem>(sql, new { MaxResults = maxResults, Key = id, SearchText = searchText }).ToList();
            }
        }
    }
}
