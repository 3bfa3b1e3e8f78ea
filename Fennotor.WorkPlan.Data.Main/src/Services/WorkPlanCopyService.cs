/*
 * Copies an existing work plan into a new plan of the same type. GetCopier opens a WorkPlanDB,
 * loads the plan by id and picks a copier by plan type, either rule-based or single; from then on
 * the copier owns that database and releases it on Dispose. Copy inserts the new plan and copies
 * its header fields. The type-specific CopyDetails then copies rules or rows and calls the
 * caller's WorkPlanAction, after which Copy saves and returns the new id. The expected order is to
 * set WorkPlanAction, call Copy, then dispose the copier.
 */
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using System.Linq;
using System;
using System.Data.Common;
using Fennotor.WorkPlan.Data.Main.Interfaces;

namespace Fennotor.WorkPlan.Data.Main.Services
{
    public class WorkPlanCopyService : IWorkPlanCopyService
    {
        /// <summary>
        /// Supplies a fresh WorkPlanDB for each GetCopier call.
        /// </summary>
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly ISettingsRepository settings;

        public WorkPlanCopyService(IWorkPlanDbSource workPlanDbSource, ISettingsRepository settings)
        {
            this.workPlanDbSource = workPlanDbSource;
            this.settings = settings;
        }

        /// <summary>
        /// The returned copier owns the opened database, so the caller must dispose the copier to
        /// release it.
        /// </summary>
        public IWorkPlanCopier GetCopier(int workPlanId)
        {
            var workPlanDb = workPlanDbSource.CreateWorkPlanDb();
            try
            {
                workPlanDb.Open();
                // Single throws when no plan, or more than one plan, has this id; the catch below
                // then disposes the database and rethrows.
                var workPlan = workPlanDb.UniT.WorkPlans
                    .Where(wp => wp.Id == workPlanId)
                    .Single();

                // Type is stored as an int, so it is compared with WorkPlanRegType values cast to
                // int.
                switch (workPlan.Type)
                {
                    case (int)WorkPlanRegType.Rule:
                        return new RuleWorkPlanCopier(workPlan, workPlanDb, settings);
                    case (int)WorkPlanRegType.Single:
                        return new SingleWorkPlanCopier(workPlan, workPlanDb, settings);
                }

                // Any other type ends here, and this exception also passes through the catch, so
                // the database is disposed.
                throw new Exception("Support for copying this WorkPlanType (" + workPlan.Type + ") is not implemented.");
            }
            catch
            {
                // No copier took ownership of the database, so it is disposed here.
                workPlanDb.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Shared copy logic: holds the loaded source plan and the open database, copies the header
        /// fields, and leaves rules or rows to CopyDetails.
        /// </summary>
        private abstract class WorkPlanCopier : IWorkPlanCopier
        {
            private readonly ISettingsRepository settings;

            protected EFModels.WorkPlan.WorkPlan WorkPlan { get; }

            protected WorkPlanDB WorkPlanDb { get; }

            /// <summary>
            /// Each CopyDetails invokes this directly on the new plan before the final save, so it
            /// has to be set before Copy is called.
            /// </summary>
            public Action<EFModels.WorkPlan.WorkPlan> WorkPlanAction { get; set; }


            public WorkPlanCopier(EFModels.WorkPlan.WorkPlan workPlan, WorkPlanDB workPlanDb, ISettingsRepository settings)
            {
                this.WorkPlan = workPlan;
                this.WorkPlanDb = workPlanDb;
                this.settings = settings;
            }

            public int Copy()
            {
                // The source plan and the new plan both live in the one WorkPlanDB that GetCopier
                // opened.
                var originalWorkPlan = WorkPlan;
                var workPlanDb = WorkPlanDb;
                var currentDate = DateTime.UtcNow;

                // Only type and description are given at insert; the dates, references and ten
                // dimensions are copied field by field below.
                var newWorkPlan = workPlanDb.InsertWorkPlan((WorkPlanRegType)originalWorkPlan.Type, originalWorkPlan.Description);
                newWorkPlan.StartDate = originalWorkPlan.StartDate;
                newWorkPlan.EndDate = originalWorkPlan.EndDate;
                newWorkPlan.OrderRef = originalWorkPlan.OrderRef;
                newWorkPlan.EmployeeRef = originalWorkPlan.EmployeeRef;

                newWorkPlan.CustomerRef = originalWorkPlan.CustomerRef;
                newWorkPlan.HourActivityRef = originalWorkPlan.HourActivityRef;

                newWorkPlan.Dim1 = originalWorkPlan.Dim1;
                newWorkPlan.Dim2 = originalWorkPlan.Dim2;
                newWorkPlan.Dim3 = originalWorkPlan.Dim3;
                newWorkPlan.Dim4 = originalWorkPlan.Dim4;
                newWorkPlan.Dim5 = originalWorkPlan.Dim5;
                newWorkPlan.Dim6 = originalWorkPlan.Dim6;
                newWorkPlan.Dim7 = originalWorkPlan.Dim7;
                newWorkPlan.Dim8 = originalWorkPlan.Dim8;
                newWorkPlan.Dim9 = originalWorkPlan.Dim9;
                newWorkPlan.Dim10 = originalWorkPlan.Dim10;

                newWorkPlan.Reference = originalWorkPlan.Reference;

                // This runs before the save, so everything CopyDetails adds or changes is included
                // in it.
                CopyDetails(newWorkPlan, originalWorkPlan);

                WorkPlanDb.Save();

                return newWorkPlan.Id;
            }

            /// <summary>
            /// An implementation checks the source type, copies that type's child data onto
            /// newWorkPlan and invokes WorkPlanAction.
            /// </summary>
            public abstract void CopyDetails(EFModels.WorkPlan.WorkPlan newWorkPlan, EFModels.WorkPlan.WorkPlan workPlan);

            /// <summary>
            /// Releases the WorkPlanDB that GetCopier handed to this copier.
            /// </summary>
            public void Dispose()
            {
                WorkPlanDb.Dispose();
            }
        }

        /// <summary>
        /// Copies a rule-based plan's rules, then generates the new plan's rows from those rules
        /// instead of copying rows.
        /// </summary>
        private class RuleWorkPlanCopier : WorkPlanCopier
        {
            public RuleWorkPlanCopier(EFModels.WorkPlan.WorkPlan workPlan, WorkPlanDB workPlanDb, ISettingsRepository settings)
                : base(workPlan, workPlanDb, settings)
            { }

            public override void CopyDetails(EFModels.WorkPlan.WorkPlan newWorkPlan, EFModels.WorkPlan.WorkPlan workPlan)
            {
                // Guards against a copier being paired with the wrong plan type, a pairing that
                // GetCopier's switch otherwise prevents.
                if (workPlan.Type != (int)WorkPlanRegType.Rule)
                {
                    throw new Exception($"{nameof(RuleWorkPlanCopier)} cannot copy this type of workplan! (Type = {workPlan.Type})");
                }

                // A single timestamp is taken, so every copied rule gets the same LastEdit value.
                var currentDate = DateTime.UtcNow;
                foreach (var rule in workPlan.Rules)
                {
                    // Each new rule copies the schedule fields of its source rule; LastEdit is set
                    // to the copy time, not taken from the source.
                    var newRule = WorkPlanDb.UniT.WorkPlanRules.Create();
                    newRule.Type = rule.Type;
                    newRule.Amount = rule.Amount;
                    newRule.FromTime = rule.FromTime;
                    newRule.ToTime = rule.ToTime;
                    newRule.Day = rule.Day;
                    newRule.Interval = rule.Interval;
                    newRule.Month = rule.Month;
                    newRule.Number = rule.Number;
                    newRule.WeekDay = rule.WeekDay;
                    newRule.WeekDays = rule.WeekDays;
                    newRule.LastEdit = currentDate;

                    newWorkPlan.Rules.Add(newRule);
                }

                // Runs before rows are generated, so the rows come from the plan as the caller
                // adjusted it.
                WorkPlanAction(newWorkPlan);
                // The plan and its rules are saved first, because GenerateRuleRows takes the new
                // plan's id.
                WorkPlanDb.Save();
                // The copy's rows come from its rules here; Copy then saves once more.
                WorkPlanDb.GenerateRuleRows(newWorkPlan.Id);
            }
        }

        /// <summary>
        /// Copies a single-type plan row by row, together with its invoice rows and payroll rows.
        /// </summary>
        private class SingleWorkPlanCopier : WorkPlanCopier
        {
            public SingleWorkPlanCopier(EFModels.WorkPlan.WorkPlan workPlan, WorkPlanDB workPlanDb, ISettingsRepository settings)
                : base(workPlan, workPlanDb, settings)
            { }

            public override void CopyDetails(EFModels.WorkPlan.WorkPlan newWorkPlan, EFModels.WorkPlan.WorkPlan workPlan)
            {
                if (workPlan.Type != (int)WorkPlanRegType.Single)
                {
                    throw new Exception($"{nameof(SingleWorkPlanCopier)} cannot copy this type of workplan! (Type = {workPlan.Type})");
                }

                var currentDate = DateTime.UtcNow;

                foreach (var inputRow in workPlan.Rows)
                {
                    // InsertRow creates the row under the new plan; only the date, times, amount
                    // and description are copied from the source row.
                    var newRow = WorkPlanDb.InsertRow(newWorkPlan);
                    newRow.Date = inputRow.Date;
                    newRow.FromTime = inputRow.FromTime;
                    newRow.ToTime = inputRow.ToTime;
                    newRow.Amount = inputRow.Amount;
                    newRow.Description = inputRow.Description;
                }

                foreach (var inputInvoiceRow in workPlan.InvoiceRows)
                {
                    // Invoice rows copy only the amount and the price.
                    var newInvoiceRow = WorkPlanDb.UniT.WorkPlanInvoiceRows.Create();
                    newInvoiceRow.Amount = inputInvoiceRow.Amount;
                    newInvoiceRow.Price = inputInvoiceRow.Price;

                    newWorkPlan.InvoiceRows.Add(newInvoiceRow);
                }

                foreach (var inputPayRow in workPlan.PayrollRows)
                {
                    // Payroll rows copy the payroll reference, amount and rate.
                    var newPayrollRow = WorkPlanDb.UniT.WorkPlanPayrollRows.Create();
                    newPayrollRow.PayrollRef = inputPayRow.PayrollRef;
                    newPayrollRow.Amount = inputPayRow.Amount;
                    newPayrollRow.Rate = inputPayRow.Rate;

                    newWorkPlan.PayrollRows.Add(newPayrollRow);
                }

                // There is no save here; Copy saves after this returns.
                WorkPlanAction(newWorkPlan);
            }

        }
    }
}
