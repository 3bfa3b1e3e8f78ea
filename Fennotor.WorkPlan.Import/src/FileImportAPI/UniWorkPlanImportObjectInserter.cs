/*
 * Copies each plan of a WorkPlanImportObject, with its rows, into staging plan and row entities
 * and saves it through a context made by the injected factory. The user id is read once per call
 * and stamped on every plan, while rows get a UTC edit time. A cancel observed before a plan
 * returns a Canceled result carrying the same import object; other exceptions reach the caller.
 * The overload without a token runs the same path with a token that is never cancelled.
 */
using System;
using System.Linq;
using System.Threading;
using System.Runtime.ExceptionServices;

using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels.UniT;


namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    /// <summary>
    /// Writes submitted plans and their rows into the staging tables, stamped with the current
    /// user.
    /// </summary>
    public class UniWorkPlanImportObjectInserter
    {
        private IFactory<UniTDbContext> uniTDbContextFactory;
        private IUniLoginInfo uniLoginInfo;

        private string uniTConnectionString;

        public UniWorkPlanImportObjectInserter(IFactory<UniTDbContext> uniTDbContextFactory, IUniLoginInfo uniLoginInfo)
        {
            this.uniTDbContextFactory = uniTDbContextFactory;
            this.uniLoginInfo = uniLoginInfo;
        }

        public WorkPlanParseResult Insert(WorkPlanImportObject importObject, CancellationToken cancellationToken)
        {
            // Read once before the loop, so every plan saved by this call carries the same user
            // id.
            var userId = uniLoginInfo.UserId;
            
            try
            {
                // Each plan is saved in its own context and SaveChanges, so plans saved before a
                // failure or cancel stay stored.
                foreach (var workPlan in importObject.WorkPlans)
                {
                    // The token is checked only here, once per plan, so a cancel waits for the
                    // current plan's SaveChanges to finish. An empty WorkPlans list never checks
                    // it and returns Completed.
                    cancellationToken.ThrowIfCancellationRequested();

                    // The check runs before anything is written for this plan, but earlier plans
                    // are already saved.
                    if (workPlan.Type != (int)WorkPlanRegType.Single)
                        throw new Exception("The script attempted to create a non-singleregistration WorkPlan. This is currently not supported.");

                    using (var context = uniTDbContextFactory.Create())
                    {
                        // Create only builds the entity; nothing is tracked until the plan is
                        // added to its set below.
                        var importWorkPlan = context.Import_WorkPlans.Create();

                        importWorkPlan.AdmUserRef = userId;

                        importWorkPlan.Type = workPlan.Type;
                        importWorkPlan.Description = workPlan.Description;
                        importWorkPlan.OrderRef = workPlan.OrderRef;
                        importWorkPlan.EmployeeRef = workPlan.EmployeeRef;
                        importWorkPlan.CustomerRef = workPlan.CustomerRef;
                        importWorkPlan.HourActivityRef = workPlan.HourActivityRef;
                        importWorkPlan.Dim1 = workPlan.Dim1;
                        importWorkPlan.Dim2 = workPlan.Dim2;
                        importWorkPlan.Dim3 = workPlan.Dim3;
                        importWorkPlan.Dim4 = workPlan.Dim4;
                        importWorkPlan.Dim5 = workPlan.Dim5;
                        importWorkPlan.Dim6 = workPlan.Dim6;
                        importWorkPlan.Dim7 = workPlan.Dim7;
                        importWorkPlan.Dim8 = workPlan.Dim8;
                        importWorkPlan.Dim9 = workPlan.Dim9;
                        importWorkPlan.Dim10 = workPlan.Dim10;
                        importWorkPlan.Reference = workPlan.Reference;

                        foreach (var workPlanRow in workPlan.Rows)
                        {
                            // DateTime.UtcNow is read per row, so rows of one plan can carry
                            // slightly different LastEdit values.
                            var importWorkPlanRow = context.Import_WorkPlanRows.Create();
                            // no AdmUserRef on rows.
                            // Import_WorkPlan_Ref will be set automatically from Import_Rows Navigation Collection
                            importWorkPlanRow.LastEdit = DateTime.UtcNow;
                            importWorkPlanRow.Date = workPlanRow.Date;
                            importWorkPlanRow.Amount = workPlanRow.Amount;
                            importWorkPlanRow.Description = workPlanRow.Description;
                            importWorkPlanRow.FromTime = workPlanRow.FromTime;
                            importWorkPlanRow.ToTime = workPlanRow.ToTime;
                            
                            // Rows are never added to Import_WorkPlanRows directly. They reach the
                            // database only through this collection, when the plan is added and
                            // saved below.
                            importWorkPlan.Import_Rows.Add(importWorkPlanRow);
                        }

                        // One SaveChanges writes the plan and all its rows together. A plan with
                        // no rows is still saved.
                        context.Import_WorkPlans.Add(importWorkPlan);
                        context.SaveChanges();
                    }
                }

                // Only cancellation is mapped to a status. Any other exception propagates, and
                // Failed is never returned here.
                return new WorkPlanParseResult(ParseStatus.Completed, importObject);
            }
            catch (OperationCanceledException)
            {
                // The result holds the same import object that was passed in, so it does not show
                // how many plans were saved before the cancel.
                return new WorkPlanParseResult(ParseStatus.Canceled, importObject);
            }
        }

        public WorkPlanParseResult Insert(WorkPlanImportObject importObject)
        {
            // This token is never cancelled, so this overload cannot return Canceled.
            return Insert(importObject, new System.Threading.CancellationToken());
        }
    }
}
