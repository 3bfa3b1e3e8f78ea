/*
 * Runs parameterised SQL searches over orders or employees. The constructor picks the base query,
 * the sort order and the searchable columns once, from the selection's group mode. It then turns
 * each column definition into a starting SearchCriteria with a localised description, and records
 * a map from criterion name to SQL expression. GetAvailableCriteria hands out copies of those
 * criteria, and Search matches the caller's edited criteria back to the map by name. Search then
 * adds dimension-lock and seller-access restrictions and maps each row's ID and Name into a
 * SearchResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using System.Data;
using System.Data.Common;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Services.Search
{
    public class SearchService : ISearchService
    {
        private IConnectionFactory connectionFactory;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private ISettingsRepository settings;
        private ISelection selection;
        private IUniLoginInfo uniLoginInfo;
        private IUniAccessInfo uniAccessInfo;
        private readonly Security.IAccessProvider accessProvider;
        private IUserLocks userLocks;
        private readonly IStringProvider strings;
        /// <summary>
        /// Template criteria built once per instance; callers only ever receive copies of them.
        /// </summary>
        private readonly SearchCriteria[] availableCriteria;
        /// <summary>
        /// Maps each criterion name to the SQL expression it filters, for example SellerName to a
        /// subquery on the seller table. Lookups are case-sensitive, and the map is filled only in
        /// the constructor.
        /// </summary>
        private readonly Dictionary<string, string> dataFieldByName = new Dictionary<string, string>();
        /// <summary>
        /// Base SELECT for the group mode, with no WHERE or ORDER BY, so that Search can append
        /// both.
        /// </summary>
        private readonly string sql;
        private readonly string orderBySql;

        /// <summary>
        /// The query and criteria are fixed by the group mode read here, so a different mode needs
        /// a new instance. Any mode other than Order or Employee throws.
        /// </summary>
        public SearchService(IConnectionFactory connectionFactory, IWorkPlanDbSource workPlanDbSource, ISettingsRepository settings,
             ISelection selection, IUniLoginInfo uniLoginInfo, IUniAccessInfo uniAccessInfo, Security.IAccessProvider accessProvider,
             IUserLocks userLocks, IStringProvider strings)
        {
            this.connectionFactory = connectionFactory;
            this.workPlanDbSource = workPlanDbSource;
            this.settings = settings;
            this.selection = selection;
            this.uniLoginInfo = uniLoginInfo;
            this.uniAccessInfo = uniAccessInfo;
            this.accessProvider = accessProvider;
            this.userLocks = userLocks;
            this.strings = strings;

            CriteriaDefinition[] criteriaDefinitions;
            switch (this.selection.GroupMode)
            {
                case GroupMode.Order:
                    sql = "SELECT o.Ordrenr AS ID, o.Kommentarer AS Name, o.Fritekst AS Fritekst FROM c..ORDRE AS o";
                    orderBySql = "ORDER BY o.Ordrenr";
                    criteriaDefinitions = new CriteriaDefinition[]
                    {
                        new CriteriaDefinition { Name = "ID", DataField = "o.Ordrenr" },
                        new CriteriaDefinition { Name = "OrderComment", DataField = "o.Kommentarer" },
                        new CriteriaDefinition { Name = "Dim1", DataField = "o.Dim1" },
                        new CriteriaDefinition { Name = "Dim2", DataField = "o.Dim2" },
                        new CriteriaDefinition { Name = "Dim3", DataField = "o.Dim3" },
                        new CriteriaDefinition { Name = "CustomerRef", DataField = "o.Kundenr" },
                        new CriteriaDefinition { Name = "Fritekst", DataField = "o.Fritekst" },
                        new CriteriaDefinition { Name = "SellerRef", DataField = "o.Selgernr1" },
                        new CriteriaDefinition { Name = "SellerName", DataField = "(SELECT TOP 1 x.Navn FROM c..Selger AS x WHERE x.Nr = o.Selgernr1)" },
                        new CriteriaDefinition { Name = "OrderClosed", DataField = "ISNULL(o.ms_avsluttet,0)", DefaultValue = "0" },
                    };
                    break;
                case GroupMode.Employee:
                    sql = "SELECT tle.EmployeeNumber AS ID, cn.Name AS Name FROM c..tl_Employee AS tle LEFT JOIN c..c_Name AS cn ON cn.ID = tle.NameID LEFT JOIN y..LN_EmployeeDetails lned ON lned.EmpNo=tle.EmployeeNumber";
                    orderBySql = "ORDER BY tle.EmployeeNumber";
                    criteriaDefinitions = new CriteriaDefinition[]
                    {
                        new CriteriaDefinition { Name = "ID", DataField = "tle.EmployeeNumber" },
                        new CriteriaDefinition { Name = "Name", DataField = "cn.Name" },
                        new CriteriaDefinition { Name = "Dim2", DataField = "tle.Dim2" },
                        new CriteriaDefinition { Name = "EmpStatus", DataField = "ISNULL(lned.EmpStatus,0)", DefaultValue = "0" },
                    };
                    break;
                default:
                    throw new Exception("Invalid group mode!");
            }

            List<SearchCriteria> availableCriteria = new List<SearchCriteria>();
            foreach (var criteria in criteriaDefinitions)
            {
                availableCriteria.Add(new SearchCriteria
                {
                    Name = criteria.Name,
                    Description = strings.Get("workplan.search.criteria." + this.selection.GroupMode.ToString().ToLower() + "." + criteria.Name.ToLower()),
                    ComparisonMethod = ComparisonMethod.Contains,
                    SearchText = criteria.DefaultValue ?? string.Empty
                });
                // Dictionary.Add throws on a repeated name, so the names within one mode's
                // definitions must stay distinct.
                dataFieldByName.Add(criteria.Name, criteria.DataField);
            }
            this.availableCriteria = availableCriteria.ToArray();
        }

        private string GenerateWhere(ComparisonMethod method, string field, string value)
        {
            string text = "";
            switch (method)
            {
                case ComparisonMethod.Equal:
                    text = field + " = " + value;
                    break;
                case ComparisonMethod.NotEqual:
                    text = field + " <> " + value;
                    break;
                case ComparisonMethod.LessThan:
                    text = field + " < " + value;
                    break;
                case ComparisonMethod.LessThanOrEqual:
                    text = field + " <= " + value;
                    break;
                case ComparisonMethod.GreaterThan:
                    text = field + " > " + value;
                    break;
                case ComparisonMethod.GreaterThanOrEqual:
                    text = field + " >= " + value;
                    break;
                case ComparisonMethod.BeginsWith:
                    // Only the trailing wildcard is added in SQL; any wildcard characters inside
                    // the search text still act as LIKE patterns.
                    text = field + " LIKE (" + value + " + '%')";
                    break;
                case ComparisonMethod.Contains:
                    text = field + " LIKE ('%' + " + value + " + '%')";
                    break;
            }
            return text;
        }

        /// <summary>
        /// This is an iterator, so nothing runs and no connection opens until the result is
        /// enumerated. The connection and command are disposed when enumeration finishes or the
        /// enumerator is disposed, and each enumeration opens its own connection. SearchText must
        /// not be null, because its Length is read.
        /// </summary>
        public IEnumerable<SearchResult> Search(IEnumerable<SearchCriteria> searchCriteria)
        {
            using (DbConnection connection = connectionFactory.OpenConnection())
            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.AddParameter("@UniUserID", uniLoginInfo.UserId);

                List<string> whereList = new List<string>();
                foreach (var criteria in searchCriteria)
                {
                    // Names must match a definition for the current mode exactly; an unknown name
                    // throws before any SQL runs.
                    if (!dataFieldByName.ContainsKey(criteria.Name))
                    {
                        throw new Exception(string.Format("Unknown search criteria name '{0}'!", criteria.Name));
                    }

                    var parametername = "@" + criteria.Name;
                    var searchtext = criteria.SearchText;

                    // Empty text means the criterion is not applied, so clearing a default such as
                    // OrderClosed's "0" removes that filter.
                    if (searchtext.Length >= 1)
                    {
                        string where = GenerateWhere(criteria.ComparisonMethod, dataFieldByName[criteria.Name], parametername);
                        whereList.Add(where);
                        cmd.AddParameter(parametername, searchtext);
                    }
                }

                // A positive Dim2 lock restricts results to that dimension in both modes: a lock
                // of 5 in Order mode adds o.Dim2 = 5. A lock of zero or less adds nothing.
                if (userLocks.Dim2 > 0)
                {
                    if (selection.GroupMode == GroupMode.Order)
                    {
                        whereList.Add("o.Dim2 = " + userLocks.Dim2.ToString());
                    }
                    else if (selection.GroupMode == GroupMode.Employee)
                    {
                        whereList.Add("tle.Dim2 = " + userLocks.Dim2.ToString());
                    }
                }
                // The seller restriction applies only to non-admin users in Order mode, and only
                // when the setting is on. An order then qualifies only if its first seller's user
                // id is among the accessible ids; ids 3 and 7 give Bruker_ID IN (3,7).
                if (!uniAccessInfo.IsAdmin && selection.GroupMode == GroupMode.Order &&
                    settings.GetBool("workplan.require_order_seller_link"))
                {
                    var accessibleUserIds = accessProvider.GetAccessibleUserIds().ToList();
                    whereList.Add("EXISTS(SELECT * FROM c..Selger WHERE Nr = o.Selgernr1 AND Bruker_ID IN (" + string.Join(",", accessibleUserIds) + "))");
                }
                // Criteria clauses come first, then the lock and access clauses, all joined with
                // AND. With no clauses the base query runs unfiltered. Example: ... WHERE
                // o.Kommentarer LIKE ('%' + @OrderComment + '%') AND o.Dim2 = 5 ORDER BY
                // o.Ordrenr.
                if (whereList.Count > 0)
                {
                    cmd.CommandText += " WHERE " + string.Join(" AND ", whereList);
                }
                if (!string.IsNullOrEmpty(orderBySql))
                {
                    cmd.CommandText += " " + orderBySql;
                }

                var results = new DataTable();
                // All rows are loaded into a DataTable before the first result is yielded. Only
                // ID, read as int, and Name are used, and Name comes back null when the
                // left-joined employee name is missing.
                results.Load(cmd.ExecuteReader());
                foreach (DataRow row in results.Rows)
                {
                    yield return new SearchResult
                    {
                        Id = row.Field<int>("ID"),
                        Description = row.Field<string>("Name")
                    };
                }
            }
        }

        /// <summary>
        /// Returns fresh copies, so callers can change the comparison method and search text
        /// without altering the stored defaults; each call starts again from those defaults.
        /// </summary>
        public IEnumerable<SearchCriteria> GetAvailableCriteria()
        {
            return availableCriteria.Select(criteria => new SearchCriteria
            {
                Name = criteria.Name,
                Description = criteria.Description,
                ComparisonMethod = criteria.ComparisonMethod,
                SearchText = criteria.SearchText
            }).ToList();
        }

        /// <summary>
        /// Fixed description of one searchable column: the name used as both criterion and
        /// parameter name, the SQL expression it filters, and optional starting text.
        /// </summary>
        private class CriteriaDefinition
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string DataField { get; set; }
            public string DefaultValue { get; set; }
        }
    }
}
