/*
 * Reads and edits work plans, their dated rows, recurrence rules and the links between deviation,
 * addition and absence rows, through an Entity Framework context held in UniT plus raw SQL and
 * stored procedures run through the connection factory. Open must run before any member that
 * touches UniT, and Dispose releases that context. Most insert and edit methods only stage
 * entities in UniT, so nothing reaches the database until Save is called. Members that call stored
 * procedures or use their own short-lived contexts write at once, so entities already loaded in
 * UniT can hold older values until the context is reopened. Budget checks, week and detail views
 * and default-value filling build on these reads.
 */
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.WorkPlan.Data.EFModels.UniC;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Common.Extensions;
using System;
using System.Collections.Concurrent;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using Fennotor.WorkPlan.Controls;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.DefaultValues;
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.Recurrence.Utils;
using Fennotor.Connections.Extensions;
using WorkPlans = Fennotor.WorkPlan.Data.EFModels.WorkPlan;

namespace Fennotor.WorkPlan.Data.Main
{
    public partial class WorkPlanDB : IDisposable
    {
        /// <summary>
        /// Runs raw SQL, stored procedures and scalar queries that work outside the UniT context
        /// and take effect immediately.
        /// </summary>
        private readonly IConnectionFactory connectionFactory;
        /// <summary>
        /// Creates the short-lived context used only inside FillInDefaultValues to look up orders
        /// and employees; each one is disposed there.
        /// </summary>
        private readonly IFactory<UniCDbContext> uniCDbContextFactory;
        /// <summary>
        /// Creates the long-lived UniT context in Open and the separate contexts that SetRuleAmount
        /// and SetDeviationRowAmount save and dispose on their own.
        /// </summary>
        private readonly IFactory<UniTDbContext> uniTDbContextFactory;

        /// <summary>
        /// Supplies the user id stamped as AdmUserRef on each new work plan.
        /// </summary>
        private readonly IUniLoginInfo uniLoginInfo;
        /// <summary>
        /// Key-value settings read by string key; the week view, budget check and Dim2 defaulting
        /// each depend on one of them.
        /// </summary>
        private readonly ISettingsRepository settings;
        private readonly IDefaultValueProvider defaultValueProvider;

        /// <summary>
        /// Shared context for most members; it stays null until Open is called, and
        /// SetWorkPlanStartEndDate replaces it with a fresh instance.
        /// </summary>
        public UniTDbContext UniT { get; set; }

        public WorkPlanDB(IConnectionFactory connectionFactory, IFactory<UniCDbContext> uniCDbContextFactory, IFactory<UniTDbContext> uniTDbContextFactory, IUniLoginInfo uniLoginInfo, ISettingsRepository settings, IDefaultValueProvider defaultValueProvider)
        {
            this.connectionFactory = connectionFactory;

            this.uniCDbContextFactory = uniCDbContextFactory;
            this.uniTDbContextFactory = uniTDbContextFactory;

            this.uniLoginInfo = uniLoginInfo;
            this.settings = settings;
            this.defaultValueProvider = defaultValueProvider;
        }

        /// <summary>
        /// Must run before any member that reads or writes UniT. Calling it again replaces the
        /// reference without disposing the earlier context.
        /// </summary>
        public void Open()
        {
            UniT = uniTDbContextFactory.Create();
        }

        /// <summary>
        /// Commits every entity staged in UniT by the insert, create and delete methods in one
        /// SaveChanges call.
        /// </summary>
        public void Save()
        {
            UniT.SaveChanges();
        }

        /// <summary>
        /// Stages a new plan of the given type, stamped with the current user and local time.
        /// Reference starts as an empty string rather than null, and Id stays unassigned until
        /// Save.
        /// </summary>
        public WorkPlans.WorkPlan InsertWorkPlan(WorkPlanRegType type, string description = null)
        {
            var wp = UniT.WorkPlans.Create();
            wp.Type = (int)type;
            wp.Description = description;
            wp.AdmUserRef = uniLoginInfo.UserId;
            wp.LastEdit = DateTime.Now;
            wp.Reference = string.Empty;

            UniT.WorkPlans.Add(wp);
            return wp;
        }

        /// <summary>
        /// Stages an empty rule with only LastEdit set. The caller fills in the pattern through
        /// SetRulePattern and the plan link, then calls Save.
        /// </summary>
        public WorkPlans.WorkPlanRule CreateWorkPlanRule()
        {
            var rule = UniT.WorkPlanRules.Create();
            rule.LastEdit = DateTime.Now;

            UniT.WorkPlanRules.Add(rule);
            return rule;
        }

        /// <summary>
        /// Returns null when no plan has the id.
        /// </summary>
        public WorkPlans.WorkPlan GetWorkPlanByID(int id)
        {
            return UniT.WorkPlans.Where(wp => wp.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Refuses the deletion if any row of the plan is finalized. This check runs against the
        /// database, so rows finalized but not yet saved in UniT are not seen. Nothing is removed
        /// from UniT itself.
        /// </summary>
        public void DeleteWorkPlan(int workPlanId)
        {
            if (UniT.WorkPlanRows.Where(wpr => wpr.WorkPlanRef == workPlanId).Where(wpr => wpr.IsFinalized != 0).Any())
                throw new WorkPlanLockedWorkPlanDeletionException();

            //tell the database to delete all the information bound to the work plan.
            connectionFactory.ExecuteNonQuery("EXEC t.[WorkPlan].[usp_DeleteWorkPlan] @WorkPlanId = @0;", workPlanId);
        }

        /// <summary>
        /// Looks up the plan by id and delegates; an unknown id passes a null plan on to the
        /// overload.
        /// </summary>
        public WorkPlans.WorkPlanRow InsertRow(int workPlanRef)
        {
            var workPlan = UniT.WorkPlans.Where(x => x.Id == workPlanRef).FirstOrDefault();
            return InsertRow(workPlan);
        }

        /// <summary>
        /// Builds a row in Normal status bound to the plan but does not add it to WorkPlanRows.
        /// CreateAddition adds it explicitly, and GenerateRuleRows passes it on through the rule
        /// link it creates.
        /// </summary>
        public WorkPlans.WorkPlanRow InsertRow(WorkPlans.WorkPlan workPlan)
        {
            var row = UniT.WorkPlanRows.Create();
            row.WorkPlan = workPlan;
            row.Status = (int)WorkPlanStatus.Normal;
            row.LastEdit = DateTime.Now;

            return row;
        }

        /// <summary>
        /// Runs at once in the database, outside UniT. A row already loaded in UniT stays tracked
        /// there.
        /// </summary>
        public void DeleteAdditionRow(int additionRowId)
        {
            connectionFactory.ExecuteNonQuery("EXEC t.[WorkPlan].[usp_DeleteAdditionRow] @AdditionRowId = @0;", additionRowId);
        }

        /// <summary>
        /// Restores a deviation row on a Rule plan to its rule's amount and Normal status. Single
        /// throws if the id is not such a row. RuleLinks.Single throws unless exactly one rule link
        /// exists.
        /// </summary>
        public void RevertDeviation(int rowId)
        {
            var row = UniT.WorkPlanRows.Where(wpr => wpr.WorkPlan.Type == (int)WorkPlanRegType.Rule)
                                       .Where(wpr => wpr.Status == (int)WorkPlanStatus.Deviation)
                                       .Where(wpr => wpr.Id == rowId)
                                       .Single();

            if (row.IsFinalized != 0)
                throw new WorkPlanRowIsLockedException();

            // Read before the links change, because the rule amount is what the row is reset to.
            var rule = row.RuleLinks.Single().Rule;

            //delete additions
            foreach (var childRowId in this.GetAdditionRows(rowId).Where(row2 => row2.IsFinalized == 0).Select(row2 => row2.Id).ToList())
                this.DeleteAdditionRow(childRowId);

            // The absence ids are copied into a list first, because RemoveRange on the next line
            // detaches these link entities. After that, the ids could no longer be read from the
            // navigation collection.
            var absenceIds = row.DeviationAbsenceLinks.Select(al => al.AbsenceRowRef).ToList();

            UniT.WorkPlanAbsenceLinks.RemoveRange(row.DeviationAbsenceLinks);
            
            //update
            row.Amount = rule.Amount;
            row.Status = (int)WorkPlanStatus.Normal;

            // Saved before the recalculation calls, so the database already holds the removed
            // links and the restored amount when each absence row is recalculated. Finalized
            // additions were left in place above.
            UniT.SaveChanges();

            foreach (var absenceId in absenceIds)
                RecalculateAbsenceRow(absenceId);
        }

        /// <summary>
        /// Only marks the row for removal in UniT, so it takes effect on Save. A finalized row
        /// throws before it is touched.
        /// </summary>
        public void DeleteRow(WorkPlans.WorkPlanRow workPlanRow)
        {
            if (workPlanRow.IsFinalized != 0)
                throw new WorkPlanLockedRowDeletionException();

            UniT.WorkPlanRows.Remove(workPlanRow);
        }

        /// <summary>
        /// GetRow returns null for an unknown id, which makes the overload fail on its first
        /// property access.
        /// </summary>
        public WorkPlans.WorkPlanRow CreateAddition(int rowId, int employeeref)
        {
            return CreateAddition(GetRow(rowId), employeeref);
        }

        /// <summary>
        /// Splits work off a deviation row into a new one-day Addition plan for another employee.
        /// The new plan copies the order, customer, activity, all ten dimensions and the reference
        /// from the source plan. It is linked back to the deviation row through an addition link.
        /// Everything is staged for Save.
        /// </summary>
        public WorkPlans.WorkPlanRow CreateAddition(WorkPlans.WorkPlanRow deviationRow, int employeeref)
        {
            var workPlan = deviationRow.WorkPlan;

            // Only deviation rows of Rule plans can carry additions; every other combination is
            // rejected before anything is staged.
            if (workPlan.Type != (int)WorkPlanRegType.Rule || deviationRow.Status != (int)WorkPlanStatus.Deviation)
                throw new WorkPlanChildTypeNotSupportedOnRowException();

            if (deviationRow.IsFinalized != 0)
                throw new WorkPlanRowIsLockedException();

            //Create new work plan
            var newWorkPlan = InsertWorkPlan(WorkPlanRegType.Addition, deviationRow.WorkPlan.Description);
            newWorkPlan.StartDate = deviationRow.Date;
            newWorkPlan.EndDate = deviationRow.Date;
            newWorkPlan.OrderRef = workPlan.OrderRef;
            newWorkPlan.CustomerRef = workPlan.CustomerRef;
            newWorkPlan.HourActivityRef = workPlan.HourActivityRef;

            newWorkPlan.Dim1 = workPlan.Dim1;
            newWorkPlan.Dim2 = workPlan.Dim2;
            newWorkPlan.Dim3 = workPlan.Dim3;
            newWorkPlan.Dim4 = workPlan.Dim4;
            newWorkPlan.Dim5 = workPlan.Dim5;
            newWorkPlan.Dim6 = workPlan.Dim6;
            newWorkPlan.Dim7 = workPlan.Dim7;
            newWorkPlan.Dim8 = workPlan.Dim8;
            newWorkPlan.Dim9 = workPlan.Dim9;
            newWorkPlan.Dim10 = workPlan.Dim10;

            newWorkPlan.Reference = workPlan.Reference;

            //Employee
            newWorkPlan.EmployeeRef = employeeref;

            //Create new work plan row
            var newRow = InsertRow(newWorkPlan);
            newRow.FromTime = deviationRow.FromTime;
            newRow.ToTime = deviationRow.ToTime;
            newRow.Date = deviationRow.Date;

            // The addition takes the hours the deviation removed from its rule. For example, rule
            // amount 7.5 and deviation amount 3 gives 4.5. A deviation of 9 would go below zero,
            // so the amount is clamped to 0. With no rule link, the amount keeps its default.
            var rule = GetSourceRule(deviationRow.Id);
            if (rule != null)
                newRow.Amount = Math.Max(0, rule.Amount - deviationRow.Amount);

            var additionLink = UniT.WorkPlanAdditionLinks.Create();
            additionLink.AdditionRow = newRow;
            additionLink.DeviationRow = deviationRow;

            UniT.WorkPlanRows.Add(newRow);
            UniT.WorkPlanAdditionLinks.Add(additionLink);

            return newRow;
        }

        /// <summary>
        /// Rebuilds the in-memory pattern from the stored rule columns; each nullable column
        /// becomes 0 when empty. The plan's start and end dates bound the pattern.
        /// </summary>
        public SimpleRecurrencePattern CreateSimpleRecurrencePatternFromRecurrence(WorkPlanRule rec)
        {
            SimpleRecurrencePattern srp = new SimpleRecurrencePattern
            {
                DateStart = rec.WorkPlan.StartDate,
                DateEnd = rec.WorkPlan.EndDate,
                Frequency = (SimpleRecurrenceFrequency)rec.Type,
                Interval = rec.Interval.GetValueOrDefault(),
                Day = rec.Day.GetValueOrDefault(),
                Month = rec.Month.GetValueOrDefault(),
                WeekDay = DayOfWeekU.FromNumber(rec.WeekDay.GetValueOrDefault()),
            };
            // WeekDays is stored as a comma-separated number string; null is read as an empty
            // list.
            srp.WeekDays.AddNumberString(rec.WeekDays ?? "", ',');
            srp.Number = rec.Number.GetValueOrDefault();

            return srp;
        }

        /// <summary>
        /// Stages a link saying the rule produced the row for this date. GenerateRuleRows uses the
        /// Date of these links to avoid creating the same date twice.
        /// </summary>
        public WorkPlanRuleLink CreateRuleLink(WorkPlanRule rule, DateTime date, WorkPlanRow row)
        {
            var ruleLink = UniT.WorkPlanRuleLinks.Create();
            ruleLink.Rule = rule;
            ruleLink.Date = date;
            ruleLink.Row = row;

            UniT.WorkPlanRuleLinks.Add(ruleLink);

            return ruleLink;
        }

        /// <summary>
        /// Returns the first rule linked to the row, or null when the row was not generated by a
        /// rule.
        /// </summary>
        public WorkPlanRule GetSourceRule(int rowId)
        {
            return UniT.WorkPlanRuleLinks //Join to each rule that generates the _mentioned_ row
                        .Where(rl => rl.RowRef == rowId)
                        .Select(rl => rl.Rule)
                        .FirstOrDefault();
        }

        /// <summary>
        /// Runs the database procedure for the rule immediately; UniT is not refreshed afterwards.
        /// </summary>
        public void UpdateRuleRows(int ruleId)
        {
            connectionFactory.ExecuteNonQuery("EXEC t.[WorkPlan].[usp_UpdateRuleRows] @RuleId = @0;", ruleId);
        }

        /// <summary>
        /// Loads the plan's rules into a list before looping, so the query is finished before
        /// GenerateRuleRows stages new rows in the same context.
        /// </summary>
        public void GenerateRuleRows(int workPlanId)
        {
            var rules = UniT.WorkPlanRules.Where(rule => rule.WorkPlanRef == workPlanId).ToList();

            foreach (var rule in rules)
                GenerateRuleRows(rule);
        }

        /// <summary>
        /// Creates one row per pattern occurrence inside the plan's start and end dates, skipping
        /// dates that already have a rule link. Running it again only adds missing dates, and
        /// leaves rows for dates the pattern no longer produces. Example: links exist for Monday
        /// and Wednesday, and the pattern yields Monday, Wednesday and Friday, so only a Friday row
        /// is created. New rows copy the rule's amount and times and are staged, not saved.
        /// </summary>
        public void GenerateRuleRows(WorkPlanRule rule)
        {
            //start and end date for the rule:
            var startDate = rule.WorkPlan.StartDate;
            var endDate = rule.WorkPlan.EndDate;

            //check which ones that already exists
            var generatedDates = rule.RuleLinks.Select(rl => rl.Date).ToList();

            // Pattern conversion happens per call, so changes made to the rule through
            // SetRulePattern are picked up without saving first.
            var pattern = CreateSimpleRecurrencePatternFromRecurrence(rule);
            var recurrencePattern = pattern.GetRecurrencePattern();
            var occurrences = recurrencePattern.GenerateOccurrences(startDate, endDate, -1);

            //create and link new ones
            foreach (var date in occurrences)
                if (!generatedDates.Contains(date))
                {
                    var row = InsertRow(rule.WorkPlan);
                    row.Date = date;
                    row.Amount = rule.Amount;
                    row.FromTime = rule.FromTime;
                    row.ToTime = rule.ToTime;
                    CreateRuleLink(rule, date, row);
                }
        }

        /// <summary>
        /// Deferred query: it runs each time the result is enumerated, and it only sees links that
        /// are already saved.
        /// </summary>
        public IEnumerable<Fennotor.WorkPlan.Data.EFModels.WorkPlan.WorkPlanRow> GetAdditionRows(int parentRowId)
        {
            return UniT.WorkPlanAdditionLinks.Where(x => x.DeviationRowRef == parentRowId).Select(x => x.AdditionRow);
        }

        /// <summary>
        /// Returns null when the deviation row has no addition.
        /// </summary>
        public WorkPlanRow GetAdditionRow(int parentRowId)
        {
            return GetAdditionRows(parentRowId).FirstOrDefault();
        }

        /// <summary>
        /// Reverse of GetAdditionRows: goes from an addition row to the deviation row it was split
        /// from, or null.
        /// </summary>
        public WorkPlanRow GetDeviationRow(int additionRowId)
        {
            return UniT.WorkPlanAdditionLinks
                .Where(x => x.AdditionRowRef == additionRowId)
                .Select(x => x.DeviationRow)
                .FirstOrDefault();
        }

        /// <summary>
        /// Builds the detail grid for the week holding the given date. Work plans are filtered by
        /// the optional expression and by having rows dated inside the week. Their week rows are
        /// sorted in memory by status, plan and row id. Deviation rows on Rule plans then get their
        /// rule amount and their addition rows from two further keyed queries.
        /// </summary>
        public IEnumerable<DetailViewRow> FetchDetailTable(DateTime date, Expression<Func<WorkPlans.WorkPlan, bool>> whereExpression = null)
        {
            // The dates that DateByDayOfWeek returns for 1 and 7 bound the week; both ends are
            // inclusive in the row filter below.
            DateTime dateStart = date.DateByDayOfWeek(1);
            DateTime dateEnd = date.DateByDayOfWeek(7);

            // A null filter becomes an always-true predicate, so the same query chain works with
            // or without a caller filter.
            if (whereExpression == null)
                whereExpression = x => true;

            //get work plan refs that satisfy the whereExpression AND are active within the week
            var whereExpressionOnRows = whereExpression.ConvertTo<WorkPlans.WorkPlanRow, WorkPlans.WorkPlan>(wpr => wpr.WorkPlan);
            // Materialized to a list of ids so the row query can use it as a Contains filter.
            var activeWorkPlanRefs = GetActiveWorkPlansActiveInPeriodQuery(dateStart, dateEnd).Where(whereExpression).Select(x => x.Id).ToList();

            //get all rows of type WorkPlan that,
            //(1) are of the given week, (2) obey whereExpression, (3) are active within the week.
            //if these rows are of type avvik, we will make an additional query to fetch the associated rule
            var rows = UniT.WorkPlanRows
                          .Include(r => r.WorkPlan)
                          .Where(row => dateStart <= row.Date && row.Date <= dateEnd)
                          .Where(row => activeWorkPlanRefs.Contains(row.WorkPlanRef))
                          .Where(whereExpressionOnRows)
                          .ToList()
                          .OrderBy(row => row.Status)
                          .ThenBy(row => row.WorkPlanRef)
                          .ThenBy(row => row.Id)
                          .Select(row => new DetailViewRow
                          {
                              RowId = row.Id,
                              WorkPlanType = row.WorkPlan.Type,
                              Status = row.Status,
                              WorkPlanDescription = row.WorkPlan.Description,
                              IsLocked = row.IsFinalized != 0,
                              EmployeeRef = row.WorkPlan.EmployeeRef,
                              OrderRef = row.WorkPlan.OrderRef,
                              Date = row.Date,
                              RowDescription = row.Description,
                              FromTime = row.FromTime,
                              ToTime = row.ToTime,
                              Amount = row.Amount,
                              Reference = row.WorkPlan.Reference,
                          })
                          .ToList();

            //get the rule amounts for each 'avvik'-type row
            var detailViewRowIds = rows.Where(vr => vr.WorkPlanType == (int)WorkPlanRegType.Rule && vr.Status == (int)WorkPlanStatus.Deviation).Select(vr => vr.RowId).ToList();
            // Keyed by RowRef; ToDictionary throws if a deviation row has more than one rule link.
            var ruleAmounts = UniT.WorkPlanRuleLinks
                                  .Include(x => x.Rule)
                                  .Where(rl => detailViewRowIds.Contains(rl.RowRef))
                                  .ToDictionary(x => x.RowRef, x => x.Rule.Amount);

            //get additions for rows, that are avvik
            var additionRows = UniT.WorkPlanAdditionLinks
                                   .Include(x => x.AdditionRow)
                                   .Where(al => detailViewRowIds.Contains((int)al.DeviationRowRef))
                                   .GroupBy(al => al.DeviationRowRef)
                                   .ToDictionary(x => x.Key, x => x.Select(y => y.AdditionRow));

            // Each deviation row on a Rule plan must have a rule link, because the indexer on
            // ruleAmounts throws KeyNotFoundException otherwise.
            foreach (var row in rows)
            {
                var type = row.WorkPlanType;
                var rowId = row.RowId;

                if (type == (int)WorkPlanRegType.Rule && row.Status == (int)WorkPlanStatus.Deviation)
                {
                    row.RuleAmount = ruleAmounts[rowId];
                    if (additionRows.ContainsKey(rowId))
                    {
                        var additionRowsForThis = additionRows[rowId].Select(ar => new ToEmployeeViewRow
                        {
                            RowId = ar.Id,
                            EmployeeRef = ar.WorkPlan.EmployeeRef,
                            Amount = ar.Amount
                        }).ToList();

                        // The first addition's employee becomes ToEmployeeRef, so the order of
                        // addition links decides which employee is shown when there are several.
                        additionRowsForThis.AcceptChanges();
                        row.ToEmployees = new ObservableCollection<ToEmployeeViewRow>(additionRowsForThis);
                        row.ToEmployeeRef = additionRowsForThis.First().EmployeeRef;
                    }
                }

                // Every returned row gets a collection, so callers never see a null ToEmployees.
                if (row.ToEmployees == null)
                    row.ToEmployees = new ObservableCollection<ToEmployeeViewRow>();
            }

            return rows;
        }

        /// <summary>
        /// Retrieves work plans which are active within a time period. 
        /// </summary>
        /// <param name="fromDate">The start of the time period</param>
        /// <param name="toDate">The end of the time period</param>
        public IQueryable<WorkPlans.WorkPlan> GetActiveWorkPlansActiveInPeriodQuery(DateTime fromDate, DateTime toDate)
        {
            // Activity here means having at least one row dated in the inclusive range. The plan's
            // StartDate and EndDate are not checked, so a plan with no rows in the range is left
            // out even if its dates span it.
            return
                UniT.WorkPlans
                    .Where(wp => wp.Rows.Any(wpr => wpr.Date >= fromDate && wpr.Date <= toDate));
        }

        /// <summary>
        /// Builds one row per Rule, Addition, Single or Absence plan that overlaps the week of the
        /// given date. Each view row gets seven day cells filled from the plan's rows on those
        /// dates. Days without a row get Id 0, status 0, amount 0 and are not locked.
        /// </summary>
        public IEnumerable<WeekViewRow> FetchWeekTable(DateTime date, Expression<Func<WorkPlans.WorkPlan, bool>> whereExpression = null)
        {
            //create dates for each day in the week
            var weekDates = new DateTime[7];
            // Index 0 holds the date for day number 1 and index 6 the date for day number 7; the
            // overlap test below uses those two ends.
            for (int i = 0; i < 7; i++)
                weekDates[i] = date.DateByDayOfWeek(i + 1);

            //the default working day
            var defaultDay = new WorkPlanRow { Id = 0, Status = 0, Amount = 0 };

            //Create the WorkPlanViewRows to be injected into datasource
            if (whereExpression == null)
                whereExpression = x => true;

            var workPlanQuery =
                    UniT.WorkPlans
                        .Where(whereExpression)
                        .Where(wp => wp.Type == (int)WorkPlanRegType.Rule || wp.Type == (int)WorkPlanRegType.Addition || wp.Type == (int)WorkPlanRegType.Single || wp.Type == (int)WorkPlanRegType.Absence);

            //FACTORS

            var monthFactor = this.settings.Get("workplan.month_factor").TryTo(4.3333m);
            var hoursPerMonth = this.settings.Get("workplan.hours_per_month").TryTo(162.5m);
            
            //fetch all work plans that satisfy _the week_ and whereExpression

            var weekStartDate = weekDates[0];
            var weekEndDate = weekDates[6];

            // Overlap test: a plan counts when it starts on or before the last week date and ends
            // on or after the first. Example: a plan running from the Thursday before this week to
            // this Tuesday passes, because its start is before the week end and its end is after
            // the week start.
            var workPlans =
                workPlanQuery.Where(wp => wp.StartDate <= weekEndDate)
                             .Where(wp => wp.EndDate >= weekStartDate)
                             .OrderBy(wp => wp.Type)
                             .ThenBy(wp => wp.Id)
                             .Select(wp => new WeekViewRow
                                     {
                                         MonthFactor = monthFactor,
                                         HoursPerMonth = hoursPerMonth,

                                         Type = wp.Type,
                                         WorkPlanRef = wp.Id,
                                         Description = wp.Description,
                                         OrderRef = wp.OrderRef,
                                         EmployeeRef = wp.EmployeeRef,
                                         CustomerRef = wp.CustomerRef,
                                         HourActivityRef = wp.HourActivityRef,

                                         Dim1 = wp.Dim1,
                                         Dim2 = wp.Dim2,
                                         Dim3 = wp.Dim3,
                                         Dim4 = wp.Dim4,
                                         Dim5 = wp.Dim5,
                                         Dim6 = wp.Dim6,
                                         Dim7 = wp.Dim7,
                                         Dim8 = wp.Dim8,
                                         Dim9 = wp.Dim9,
                                         Dim10 = wp.Dim10,

                                         Reference = wp.Reference
                                     }).ToList();

            //all rows that satisfies the work plans
            var workPlanRefs = workPlans.Select(x => x.WorkPlanRef).ToList();

            // rows:  wpRef -> (date -> row)
            var targetedRows = UniT.WorkPlanRows
                //Where(time period, work plan refs)
                                   .Where(x => workPlanRefs.Contains(x.WorkPlanRef) && weekDates.Contains(x.Date))
                                   .ToList()
                                   .GroupBy(x => x.WorkPlanRef)
                                   .Select(byWorkPlan => new
                                   {
                                       WorkPlanRef = byWorkPlan.Key,
                                       DayRows = byWorkPlan.ToDictionary(y => y.Date)
                                   })
                                   .ToDictionary(x => x.WorkPlanRef, x => x.DayRows);

            //insert days of work plan rows into the work plan rows
            foreach (var wpr in workPlans)
            {
                var workPlanRef = wpr.WorkPlanRef;
                var day = wpr.Days;

                Dictionary<DateTime, WorkPlanRow> rows;

                if (targetedRows.ContainsKey(workPlanRef))
                {
                    rows = targetedRows[workPlanRef];
                } else {
                    rows = null;
                }

                //find the WorkPlanRow relevant for each date
                for (int i = 0; i < 7; i++)
                {
                    var dateOfWeek = weekDates[i];//the date of some day of the weeek

                    // A plan with no rows this week, or no row on this particular date, falls back
                    // to defaultDay.
                    var row = (rows == null || !rows.ContainsKey(dateOfWeek)) ? defaultDay : rows[dateOfWeek];

                    day[i].RowId = row.Id;
                    day[i].Status = row.Status;
                    day[i].IsFinalized = row.IsFinalized != 0;
                    day[i].Date = dateOfWeek;
                    day[i].Amount = row.Amount;
                }
            }

            workPlans.AcceptChanges();
            return workPlans;
        }

        /// <summary>
        /// Checks the database only; rows finalized in UniT but not yet saved are not counted.
        /// </summary>
        public Boolean HasFinalizedRows(int workPlanId)
        {
            return UniT.WorkPlanRows.Where(row => row.WorkPlanRef == workPlanId)
                                    .Where(row => row.IsFinalized != 0)
                                    .Any();
        }

        /// <summary>
        /// Times are stripped from both bounds, so the range covers whole days from startDate
        /// through endDate inclusive. A null filter selects every row in the range.
        /// </summary>
        public IEnumerable<WorkPlans.WorkPlanRow> GetRows(DateTime startDate, DateTime endDate, Expression<Func<WorkPlans.WorkPlanRow, bool>> whereExpression = null, Func<bool> checkCancel = null)
        {
            startDate = startDate.Date;
            endDate = endDate.Date;

            return UniT.WorkPlanRows
                .Where(wpr => wpr.Date >= startDate && wpr.Date <= endDate)
                .Where(whereExpression ?? (wpr => true))
                .ToList();// actually fetch the data, because the caller cannot provide a data context
        }

        /// <summary>
        /// Returns null when no row has the id.
        /// </summary>
        public Fennotor.WorkPlan.Data.EFModels.WorkPlan.WorkPlanRow GetRow(int rowId)
        {
            return UniT.WorkPlanRows.Where(x => x.Id == rowId).FirstOrDefault();
        }

        // Time period must be in the scale of dates (e.g midnight to midnight)
        /// <summary>
        /// Retrieves the amount of external hours in a period of time. 
        /// </summary>
        public IDictionary<DateTime, decimal> GetExternalHoursPeriod(DateTime startDate, DateTime endDate, IEnumerable<String> where)
        {
            // Sums per-date amounts from transaction rows in the range, joined to activities and
            // activity types and filtered by the fixed conditions below. The placeholder {0} takes
            // the caller's extra conditions as raw SQL.
            var selectCommand =
                "SELECT tm.date, SUM(tm.amount) tmAmount\n" +
                "FROM ty..TransMain tm\n" +
                  "JOIN t..Activities a ON a.ActivityID = tm.ActivitiesRef\n" +
                  "JOIN t..ActivityTypes at ON at.ActivityType = a.ActivityType\n" +
                "WHERE tm.date BETWEEN @0 AND @1\n" +
                  "AND tm.Amount IS NOT NULL\n" +
                  "AND at.Statistic = 2\n" +
                  "AND NOT EXISTS(SELECT * FROM t..Import_TransMain itm1 WHERE itm1.TransmainRef = tm.id AND itm1.ImportAgentRef = 600)\n" +
                  "AND {0}\n" +
                "GROUP BY tm.date\n" +
                "ORDER BY tm.date\n";

            var result = new Dictionary<DateTime, decimal>();
            using (var connection = this.connectionFactory.OpenConnection())
            using (var reader = connection.ExecuteReader(string.Format(selectCommand, string.Join(" AND ", where.DefaultIfEmpty("1 = 1"))), startDate, endDate))
            {
                // The sum column is read as a double and converted to decimal. Dates are unique
                // because the query groups by date, so Add does not meet a duplicate key.
                while (reader.Read())
                    result.Add(reader.GetDateTime(0), (decimal)reader.GetDouble(1));
            }

            return result;
        }

        /// <summary>
        /// First throws InvalidOperationException when no plan has the id.
        /// </summary>
        public DateTime GetStartDate(int workPlanRef)
        {
            return
                UniT.WorkPlans.Where(wp => wp.Id == workPlanRef)
                    .Select(wp => wp.StartDate)
                    .First();
        }

        /// <summary>
        /// Same lookup as GetStartDate but for EndDate, with the same exception for an unknown id.
        /// </summary>
        public DateTime GetEndDate(int workPlanRef)
        {
            return
                UniT.WorkPlans.Where(wp => wp.Id == workPlanRef)
                    .Select(wp => wp.EndDate)
                    .First();
        }

        /// <summary>
        /// Moves a plan's dates, refusing if a finalized row would fall outside the new range.
        /// After that it runs the procedure, replaces the context and regenerates rule rows for the
        /// new range.
        /// </summary>
        public void SetWorkPlanStartEndDate(int workPlanRef, DateTime startDate, DateTime endDate)
        {
            // Casting to DateTime? makes Max return null when no finalized row lies outside the
            // new range. Without the cast, an empty set would throw.
            var maxDate =
                UniT.WorkPlanRows
                    .Where(wpr => wpr.WorkPlanRef == workPlanRef)
                    .Where(wpr => wpr.Date < startDate || wpr.Date > endDate)
                    .Where(wpr => wpr.IsFinalized != 0)
                    .Max(wpr => (DateTime?)wpr.Date);

            // The exception carries the latest blocking date. Example: a finalized row on day 20
            // and a new end date of day 15 throws with day 20.
            if (maxDate != null)
                throw new WorkPlanInvalidEndDateException(maxDate.Value);

            //overwrites ActivityRuleStartDate/EndDate
            connectionFactory.ExecuteNonQuery("EXEC t.[WorkPlan].[usp_SetRuleStartEndDate] @WorkPlanId = @0, @StartDate = @1, @EndDate = @2;", workPlanRef, startDate, endDate);

            //refreshes the UniT object since the data has changed, as we are using the EntityFramework
            UniT.Dispose();
            // Replacing the context drops everything UniT tracked, including unsaved changes.
            // Callers must Save earlier work before this call, and must not reuse entities loaded
            // from the old context.
            Open();

            //generate work plan rows
            foreach (var rule in UniT.WorkPlanRules
                                     .Where(x => x.WorkPlanRef == workPlanRef)
                                     .ToList())
                GenerateRuleRows(rule);
        }

        /// <summary>
        /// Fills customer and dimensions on an unsaved plan from its order, according to
        /// per-company flags. It can then override Dim2 from the employee and asks the
        /// default-value provider for Dim5 when it is still 0. These later steps run after the
        /// order step on purpose, so they can overwrite or build on its values.
        /// </summary>
        public void FillInDefaultValues(WorkPlans.WorkPlan workPlan)
        {
            using (var unicContext = uniCDbContextFactory.Create())
            {
                // Each Get call reads one flag from the single company record.
                var company = new SingleRecordTableHelp(connectionFactory, "t..Company");

                // With no matching order, none of the order flags apply and the plan's fields stay
                // as they were.
                var order = unicContext.ORDRE.Where(x => x.Ordrenr == workPlan.OrderRef).FirstOrDefault();
                if (order != null)
                {
                    // A set flag copies the order's value even when it is null, in which case the
                    // field becomes 0 and overwrites any existing value.
                    if (company.Get<Int16>("TriggerOrderCustomer") != 0)
                        workPlan.CustomerRef = order.Kundenr ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim1") != 0)
                        workPlan.Dim1 = order.dim1 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim2") != 0)
                        workPlan.Dim2 = order.dim2 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim3") != 0)
                        workPlan.Dim3 = order.dim3 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim4") != 0)
                        workPlan.Dim4 = order.dim4 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim5") != 0)
                        workPlan.Dim5 = order.dim5 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim6") != 0)
                        workPlan.Dim6 = order.dim6 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim7") != 0)
                        workPlan.Dim7 = order.dim7 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim8") != 0)
                        workPlan.Dim8 = order.dim8 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim9") != 0)
                        workPlan.Dim9 = order.dim9 ?? 0;

                    if (company.Get<Int16>("TriggerOrderDim10") != 0)
                        workPlan.Dim10 = order.dim10 ?? 0;
                }

                // Runs after the order step, so when enabled it wins over an order-derived Dim2. A
                // missing employee or a null employee dim2 keeps the current value.
                if (this.settings.Get("workplan.dim2_from_employee").TryTo<Int16>() != 0)
                {
                    var employee =unicContext.tl_Employee.FirstOrDefault(x => x.EmployeeNumber == workPlan.EmployeeRef);

                    if (employee != null)
                        workPlan.Dim2 = (employee.dim2 ?? workPlan.Dim2);// ?? : if lhs is null, then this evaluates to rhs.
                }

                //this bit is here so that you never get Dim5==0.
                if (workPlan.Dim5 == 0)
                    workPlan.Dim5 = (int)(defaultValueProvider.SuggestValue("Dim5", workPlan.ToFieldDictionary()) ?? 0); //SuggestValue returns object -> we cast to int
            }
        }

        //returns whether there are work plan rows in the given interval for the given order
        //whose hour activity has the given budget type.
        public bool IsHoursInPeriod(int orderRef, int budgetType, DateTime fromDate, DateTime toDate)
        {
            // The activity lookup sits inside the row filter, so it becomes a subquery per row.
            // GetRows loads every matching row before Any checks for one.
            return GetRows(fromDate, toDate, x => x.WorkPlan.OrderRef == orderRef &&
                                                  UniT.HourActivity.Where(y => y.ActivityID == x.WorkPlan.HourActivityRef).Select(y => y.BudgetType).FirstOrDefault() == budgetType)
                   .Any();
        }

        /// <summary>
        /// Returns success at once when the budget setting is 0 or unparsable. Otherwise rows are
        /// grouped by order and by the budget type of their hour activity, and the first failure
        /// found is returned. A failure comes from a missing budget, a row dated outside every
        /// budget, or a period total above a budget detail's amount.
        /// </summary>
        public WorkPlanBudgetCheckResult CheckBudget(IEnumerable<WorkPlanRow> changedRows)
        {
            if (this.settings.Get("workplan.budget.enabled").TryTo<Int16>() == 0)
                return new WorkPlanBudgetCheckResult(true, "");

            var groupedByOrder =
                changedRows
                    .GroupBy(row => row.WorkPlan.OrderRef)
                    .Select(byOrder => new { OrderRef = byOrder.Key, Rows = byOrder.ToList() })
                    .ToList();

            foreach (var forOrder in groupedByOrder)
            {
                int orderRef = forOrder.OrderRef;

                // The join with HourActivity is an inner join, so rows whose activity is not found
                // drop out of the check. A null budget type becomes 0 and is skipped below.
                var groupedByBudgetType =
                    forOrder.Rows
                            .Select(row => new { row, wp = row.WorkPlan })
                            .Join(UniT.HourActivity, d => d.wp.HourActivityRef, ha => ha.ActivityID, (d, ha) => new { d, ha })
                            .GroupBy(x => x.ha.BudgetType, x => x.d.row)
                            .Select(byBudgetType => new { BudgetType = byBudgetType.Key ?? 0, Rows = byBudgetType.ToList() })
                            .ToList();

                foreach (var group in groupedByBudgetType)
                {
                    int budgetType = group.BudgetType;

                    if (budgetType == 0 || budgetType == -1) //skip budget check if hour activity either has no budget or does not count towards hourly pool
                        continue;

                    //fetch the budgets of interest
                    var orderBudgets =
                        UniT.OrderBudgets
                            .Include(ob => ob.Details)
                            .Where(tb => tb.BudgetTypeId == budgetType && tb.OrderRef == orderRef)
                            .ToList();

                    // Every counted budget type needs at least one budget on the order; the
                    // message names the order and type.
                    if(orderBudgets.Count == 0)
                        return new WorkPlanBudgetCheckResult(false, $"Ordre {orderRef} har ikke budsjett av typen {budgetType}");

                    // Fails when any row falls outside the date range of all of this order's
                    // budgets of this type.
                    if(group.Rows.Any(row => orderBudgets.All(ob => row.Date < ob.StartDate || row.Date > ob.EndDate)))
                        return new WorkPlanBudgetCheckResult(false, "Datoperioden går utenfor budsjett.");

                    //Foreach budget => check for overrun
                    foreach (var orderBudget in orderBudgets)
                    {
                        foreach (var detail in orderBudget.Details)
                        {
                            var amount = detail.Amount;
                            var budgetStartDate = detail.StartDate;
                            var budgetEndDate = detail.EndDate;

                            //Retrieve the dates of the changed rows
                            if (group.Rows.Any(wpr => wpr.Date >= budgetStartDate && wpr.Date <= budgetEndDate && wpr.IsFinalized == 0))
                            {
                                // Unsaved rows have Id 0 and are left out. All saved changed rows
                                // of the group are listed, even those dated outside this detail,
                                // so their stored hours are excluded from the registered sum
                                // below.
                                var rowIds = group
                                    .Rows
                                    .Where(row => row.Id != 0)
                                    .Select(row => row.Id)
                                    .ToList();

                                // Sums the changed rows in the period, finalized ones included,
                                // with their new amounts.
                                var rowAmounts = group
                                    .Rows
                                    .Where(row => row.Date >= budgetStartDate && row.Date <= budgetEndDate)
                                    .Select(row => row.Amount)
                                    .ToList();

                                if (rowAmounts.Count != 0)
                                {
                                    //---> Sum the hours => compare with budget:
                                    var hoursInThePeriod = rowAmounts.DefaultIfEmpty(0).Sum(); //sum hours in period (to be checked)

                                    // get the rest via the procedure:
                                    // exclude all those hours that are represented _as_ work plan rows (some of them are gone, maybe some of them have moved to outside the interval).
                                    var registeredHoursSum = this.GetSumHoursInPeriod(orderRef, budgetType, budgetStartDate, budgetEndDate, x => !rowIds.Contains(x.Id));

                                    // Example: detail amount 100, changed rows 30, other
                                    // registered hours 75 gives 105, which is over 100, so the
                                    // check fails with the period and amount in the message.
                                    if(hoursInThePeriod + registeredHoursSum > amount)
                                        return new WorkPlanBudgetCheckResult(false, "Antall timer registert i perioden " + detail.StartDate.ToShortDateString() + " - " + detail.EndDate.ToShortDateString() + " overskrider budsjettet på " + amount + ".");
                                }
                            }
                        } //for each detail (budget history) in budget
                    } //for each budget (within work plan row period)
                } //for each budget type
            } //for each order

            //No budget overrun!
            return new WorkPlanBudgetCheckResult(true, "");
        }

        /// <summary>
        /// Reads the activity's budget type with a direct query, outside UniT.
        /// </summary>
        public int GetBudgetType(int hourActivityRef)
        {
            return (int)(connectionFactory.ExecuteScalar("SELECT BudgetType FROM t..Activities WHERE ActivityID = @0;", hourActivityRef));
        }

        /// <summary>
        /// Copies customer and dimension values from orders onto work plans in one SQL UPDATE, but
        /// only for the fields whose company flag is set. Only plans with at least one
        /// non-finalized row and at least one differing field are touched.
        /// </summary>
        public void UpdateReferences()
        {
            var setSnippets = new List<string>();
            var whereSnippets = new List<string>();

            using (var connection = connectionFactory.OpenConnection())
            {
                // ISNULL turns unset flags into 0. The casts below expect each value to come back
                // as a short.
                var triggerSettings = connection.GetDict(@"
SELECT TOP (1)
    ISNULL(TriggerOrderCustomer,0) AS Customer
    , ISNULL(TriggerOrderDim1,0) AS Dim1
    , ISNULL(TriggerOrderDim2,0) AS Dim2
    , ISNULL(TriggerOrderDim3,0) AS Dim3
    , ISNULL(TriggerOrderDim4,0) AS Dim4
    , ISNULL(TriggerOrderDim5,0) AS Dim5
    , ISNULL(TriggerOrderDim6,0) AS Dim6
    , ISNULL(TriggerOrderDim7,0) AS Dim7
    , ISNULL(TriggerOrderDim8,0) AS Dim8
    , ISNULL(TriggerOrderDim9,0) AS Dim9
    , ISNULL(TriggerOrderDim10,0) AS Dim10
FROM t.[dbo].[Company];
");

                // Checked before indexing, so a missing company record fails with a clear
                // exception.
                if (triggerSettings == null)
                {
                    throw new WorkPlanException("UpdateReferences: No Company record was found. This should never happen.");
                }

                //set and where involving the customer
                if (((short)triggerSettings["Customer"]) != 0)
                {
                    setSnippets.Add("[CustomerRef] = ISNULL(o.Kundenr,0)");
                    whereSnippets.Add("wp.[CustomerRef] <> ISNULL(o.Kundenr,0)");
                }

                //dim1-10, complicated set and where
                for (var i = 1; i <= 10; ++i)
                {
                    var triggerName = $"Dim{i}";
                    // Example: Customer and Dim3 set gives SET "[CustomerRef] =
                    // ISNULL(o.Kundenr,0), [Dim3] = ISNULL(o.Dim3,0)" and WHERE conditions joined
                    // with OR.
                    if (((short)triggerSettings[triggerName]) != 0)
                    {
                        setSnippets.Add("[" + triggerName + "] = ISNULL(o." + triggerName + ",0)");
                        whereSnippets.Add("wp.[" + triggerName + "] <> ISNULL(o." + triggerName + ",0)");
                    }
                } //dim

                //Check if we shortcut skip the whole thing
                if(setSnippets.Count == 0)
                    return;

                //fill inn snippets into string:
                const string command = @"
UPDATE wp
SET " + "%SET_SNIPPETS%" + @"
FROM t.[WorkPlan].[WorkPlans] AS wp
INNER JOIN c.[dbo].[ORDRE] AS o ON o.Ordrenr = wp.OrderRef
WHERE EXISTS(SELECT * FROM t.[WorkPlan].[Rows] WHERE [WorkPlanRef] = wp.Id AND IsFinalized = 0) AND (" + "%WHERE_SNIPPETS%" + @");
";

                string command1 = command.Replace("%SET_SNIPPETS%", string.Join(", ", setSnippets));
                // The WHERE parts are joined with OR, so a plan is updated when any one enabled
                // field differs from its order.
                string command2 = command1.Replace("%WHERE_SNIPPETS%", string.Join(" OR ", whereSnippets));

                connection.ExecuteNonQuery(command2);
            }
        }
        
        // ##### ABSENCE ROW #####

        private WorkPlanAbsenceLink CreateAbsenceLink(WorkPlanRow absenceRow, WorkPlanRow deviationRow)
        {
            var result = this.UniT.WorkPlanAbsenceLinks.Create();
            result.AbsenceRow = absenceRow;
            result.DeviationRow = deviationRow;

            this.UniT.WorkPlanAbsenceLinks.Add(result);
            return result;
        }

        // Note: This returns the corresponding absence row for a given deviation row, creating new workplans if neccesary
        // Active Absence workplan => row with corresponding date
        // No Absence workplan / No row with corresponding date => create row (and the absence workplan if needed)
        public Fennotor.WorkPlan.Data.EFModels.WorkPlan.WorkPlanRow CreateAbsenceRow(int deviationRowId, int employeeRef, int orderRef, int hourActivityRef)
        {
            // Looks up the deviation row in UniT so later changes stay in the same context.
            var deviationRow = this.GetRow(deviationRowId);

            // Make sure argument is a deviation row
            if (deviationRow == null)
                throw new WorkPlanException($"An attempt was made to create an absence row for a nonexistent deviation row. (Deviation row ID = {deviationRowId})");

            // Only deviation rows on Rule plans are accepted, the same rule as CreateAddition.
            if (deviationRow.WorkPlan.Type != (int)WorkPlanRegType.Rule || deviationRow.Status != (int)WorkPlanStatus.Deviation)
                throw new WorkPlanException($"An attempt was made to create an absence row for a non-deviation row with ID = {deviationRowId}.");


            var deviationWorkPlan = deviationRow.WorkPlan;
            var date = deviationRow.Date;

            // Get compatible row or create new absence workplan with compatible row
            var absenceRow =
                this.UniT.WorkPlanRows.Select(row => new { row, wp = row.WorkPlan })
                                        .Where(x => x.wp.Type == (int)WorkPlanRegType.Absence)
                                        .Where(x => x.wp.EmployeeRef == employeeRef)
                                        .Where(x => x.wp.OrderRef == orderRef)
                                        .Where(x => x.wp.HourActivityRef == hourActivityRef)
                                        .Where(x => x.wp.Dim1 == deviationWorkPlan.Dim1)
                                        .Where(x => x.wp.Dim2 == deviationWorkPlan.Dim2)
                                        .Where(x => x.wp.Dim3 == deviationWorkPlan.Dim3)
                                        .Where(x => x.wp.Dim4 == deviationWorkPlan.Dim4)
                                        .Where(x => x.wp.Dim5 == deviationWorkPlan.Dim5)
                                        .Where(x => x.wp.Dim6 == deviationWorkPlan.Dim6)
                                        .Where(x => x.wp.Dim7 == deviationWorkPlan.Dim7)
                                        .Where(x => x.wp.Dim8 == deviationWorkPlan.Dim8)
                                        .Where(x => x.wp.Dim9 == deviationWorkPlan.Dim9)
                                        .Where(x => x.wp.Dim10 == deviationWorkPlan.Dim10)
                                        .Where(x => x.row.Date == date)
                                        .Select(x => x.row) //Unwrap the work plan associated with this row.
                                        .FirstOrDefault();

            if (absenceRow == null)
            {
                // Find the work plan to which the absence row will belong
                // Fetch an already existing absence workplan for this given employee and order
                var absenceWp =
                    this.UniT.WorkPlans
                            .Where(wp => wp.Type == (int)WorkPlanRegType.Absence)
                            .Where(wp => wp.EmployeeRef == employeeRef)
                            .Where(wp => wp.OrderRef == orderRef)
                            .Where(wp => wp.HourActivityRef == hourActivityRef)
                            .Where(wp => wp.Dim1 == deviationWorkPlan.Dim1)
                            .Where(wp => wp.Dim2 == deviationWorkPlan.Dim2)
                            .Where(wp => wp.Dim3 == deviationWorkPlan.Dim3)
                            .Where(wp => wp.Dim4 == deviationWorkPlan.Dim4)
                            .Where(wp => wp.Dim5 == deviationWorkPlan.Dim5)
                            .Where(wp => wp.Dim6 == deviationWorkPlan.Dim6)
                            .Where(wp => wp.Dim7 == deviationWorkPlan.Dim7)
                            .Where(wp => wp.Dim8 == deviationWorkPlan.Dim8)
                            .Where(wp => wp.Dim9 == deviationWorkPlan.Dim9)
                            .Where(wp => wp.Dim10 == deviationWorkPlan.Dim10)
                            .FirstOrDefault();

                if (absenceWp == null)
                {
                    // Create a work plan to which the absence row will belong
                    absenceWp = this.InsertWorkPlan(WorkPlanRegType.Absence, "Fravær");

                    absenceWp.StartDate = date;
                    absenceWp.EndDate = date;

                    absenceWp.EmployeeRef = employeeRef;
                    absenceWp.OrderRef = orderRef;
                    absenceWp.HourActivityRef = hourActivityRef;

                    absenceWp.Dim1 = deviationWorkPlan.Dim1;
                    absenceWp.Dim2 = deviationWorkPlan.Dim2;
                    absenceWp.Dim3 = deviationWorkPlan.Dim3;
                    absenceWp.Dim4 = deviationWorkPlan.Dim4;
                    absenceWp.Dim5 = deviationWorkPlan.Dim5;
                    absenceWp.Dim6 = deviationWorkPlan.Dim6;
                    absenceWp.Dim7 = deviationWorkPlan.Dim7;
                    absenceWp.Dim8 = deviationWorkPlan.Dim8;
                    absenceWp.Dim9 = deviationWorkPlan.Dim9;
                    absenceWp.Dim10 = deviationWorkPlan.Dim10;
                }

                // Create a work plan row in which the absence will be registered
                if (absenceWp.StartDate > date)
                    absenceWp.StartDate = date;

                if (absenceWp.EndDate < date)
                    absenceWp.EndDate = date;

                absenceRow = this.InsertRow(absenceWp);
                absenceRow.Date = date;

                absenceRow.FromTime = deviationRow.FromTime;
                absenceRow.ToTime = deviationRow.ToTime;
                // A new absence row starts at 0 hours; its amount is left for
                // RecalculateAbsenceRow to set from the linked deviations.
                absenceRow.Amount = 0m; //sikkert ikke null
            }

            // Link deviation row and absence row
            if (!this.UniT.WorkPlanAbsenceLinks.Any(x => x.DeviationRowRef == deviationRowId))
                this.CreateAbsenceLink(absenceRow, deviationRow);

            return absenceRow;
        }




        // ##### (RE)CALCULATE ABSENCE ROW BASED ON DEVIATIONS #####

        public void RecalculateAbsenceRow(int rowId)
        {
            // Runs at once in the database for the given absence row, outside UniT.
            connectionFactory.ExecuteNonQuery("EXEC t.[WorkPlan].[usp_RecalculateAbsenceRow] @AbsenceRowId = @0;", rowId);
        }



        // ##### (ABSENCE) WORK PLAN / ROW CLEANUP  #####

        public void CleanupAbsenceRows()
        {
            // Runs the cleanup procedure immediately; UniT is not refreshed.
            connectionFactory.ExecuteNonQuery("EXEC t.[WorkPlan].[usp_CleanupAbsenceRows];");
        }

        public void RemoveDeviationAbsenceRowLink(int rowId)
        {
            // Deletes in the database at once by deviation row id; links already loaded in UniT
            // remain tracked.
            connectionFactory.ExecuteNonQuery("EXEC t.[WorkPlan].[usp_DeleteDeviationAbsenceLinks] @DeviationRowId = @0;", rowId);
        }



        // ##### SUBSTITUTE CANDIDATE LINK #####

        public Fennotor.WorkPlan.Data.EFModels.WorkPlan.WorkPlanSubstituteCandidateLink GetSubstituteCandidateLink(int linkId)
        {
            // Returns null when no link has the id.
            return UniT.WorkPlanSubstituteCandidateLinks.Where(x => x.Id == linkId).FirstOrDefault();
        }



        // ##### SETTERS #####

        public void SetRuleAmount(int ruleId, Decimal amount)
        {
            // Uses its own context and saves it before the procedure runs, so the procedure sees
            // the new amount. UniT is not refreshed, and a rule loaded there keeps the old value.
            using (var db = uniTDbContextFactory.Create())
            {
                // Single throws when no rule has the id.
                db.WorkPlanRules.Where(rul => rul.Id == ruleId).Single().Amount = amount;
                db.SaveChanges();
            }

            connectionFactory.ExecuteNonQuery("EXEC t.[WorkPlan].[usp_UpdateRuleRows] @RuleId = @0;", ruleId);
        }

        public void SetDeviationRowAmount(int rowId, decimal amount)
        {
            // Works and saves in a separate context, so the change is stored immediately and UniT
            // keeps any older copy of the row.
            using (var db = uniTDbContextFactory.Create())
            {
                // Single throws unless the id belongs to a row on a Rule plan.
                var row = db.WorkPlanRows.Where(wpr => wpr.WorkPlan.Type == (int)WorkPlanRegType.Rule)
                                         .Where(wpr => wpr.Id == rowId)
                                         .Single();

                // An unchanged amount returns before the lock check, so a finalized row with the
                // same amount does not throw.
                if (row.Amount == amount)
                    return;

                if (row.IsFinalized != 0)
                    throw new WorkPlanRowIsLockedException();

                // The row needs exactly one rule link, because Single throws otherwise.
                var rule = row.RuleLinks.Single().Rule;

                row.Amount = amount;
                row.Status = (int)WorkPlanStatus.Deviation; //del-avvik
                // Example: with a rule amount of 8, setting 6 leaves the row a Deviation, while
                // setting 8 returns it to Normal.
                if (amount == rule.Amount)
                    row.Status = (int)WorkPlanStatus.Normal; //See if we can update it to match.

                db.SaveChanges();
            }
        }

        // ##### GENERATION OF SIMPLE RULES #####

        public void SetRulePattern(WorkPlanRule workPlanRule, SimpleRecurrencePattern srp)
        {
            // Inverse of CreateSimpleRecurrencePattern: writes the pattern back into the rule's
            // columns. It neither saves nor regenerates rows, so GenerateRuleRows and Save must
            // follow for the change to reach the rows.
            workPlanRule.Type = (int)srp.Frequency;
            workPlanRule.Interval = srp.Interval;
            workPlanRule.Day = srp.Day;
            workPlanRule.Month = srp.Month;
            workPlanRule.WeekDay = srp.WeekDay.ToNumber();
            workPlanRule.WeekDays = srp.WeekDays.GetNumberString();
            workPlanRule.Number = srp.Number;
        }

        public void Dispose()
        {
            // The null check covers a DB object that was never opened.
            UniT?.Dispose();
        }
    }
}
