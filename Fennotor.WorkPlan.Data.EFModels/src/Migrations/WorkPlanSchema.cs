/*
 * Creates and removes the WorkPlan database schema in one Entity Framework migration. Up builds
 * the tables with their keys, indexes and foreign keys, then installs the stored procedures from
 * Procedures and the subordinate-user function; Down drops them in the opposite order. The
 * procedures are assembled from shared SQL text. DeleteRows removes a set of rows together with
 * everything that refers to them, and RecalculateAbsenceRows recomputes absence amounts from the
 * deviation rows linked to them. Id, Source and Target supply the metadata EF records for the
 * migration, with Target holding a compressed snapshot of the model.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;

namespace Fennotor.WorkPlan.Data.EFModels.Migrations
{
    /// <summary>
    /// The base migration: the [WorkPlan] tables, procedures and function of the product.
    /// </summary>
    public class WorkPlanSchema : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// EF keys the migration on this string in its history table and orders migrations by the
        /// leading digits, so it must stay unchanged once applied.
        /// </summary>
        public string Id => "202001010000000_WorkPlanSchema";

        /// <summary>
        /// No earlier model is supplied; Target alone describes the model after this migration.
        /// </summary>
        public string Source => null;

        /// <summary>
        /// The model snapshot, built from the entities of WorkPlanContext; while this is the only
        /// migration, that is the model it creates.
        /// </summary>
        public string Target
        {
            get
            {
                // A fresh builder runs with EF's default conventions plus whatever the entity
                // types carry themselves; no context instance is created.
                var builder = new DbModelBuilder();
                // Every public property of WorkPlanContext whose type is DbSet<T> contributes its
                // T, so adding or removing such a set changes the snapshot returned here.
                foreach (var set in typeof(WorkPlanContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                {
                    builder.RegisterEntityType(set.PropertyType.GetGenericArguments()[0]);
                }

                // The compressed bytes are complete only after the GZipStream is disposed, which
                // is why ToArray runs after the inner using block. ToArray still works on the
                // MemoryStream even though disposing the zip stream has closed it.
                using (var stream = new MemoryStream())
                {
                    using (var zip = new GZipStream(stream, CompressionMode.Compress))
                    using (var writer = XmlWriter.Create(zip))
                    {
                        // The model is built for the SQL Server client provider and written as
                        // EDMX XML into the compressing stream.
                        EdmxWriter.WriteEdmx(builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")), writer);
                    }

                    // EF reads Target as base64 text of gzipped EDMX, the same form it keeps for
                    // applied migrations.
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// Sets each absence row whose id the query gives to the hours its linked deviation rows
        /// lack against their rules; finalized rows keep their amount.
        /// </summary>
        private static string RecalculateAbsenceRows(string ids) => @"
UPDATE r
SET Amount = ISNULL((SELECT SUM(CASE WHEN ru.Amount > d.Amount THEN ru.Amount - d.Amount ELSE 0 END)
                     FROM [WorkPlan].[AbsenceLinks] AS al
                     INNER JOIN [WorkPlan].[Rows] AS d ON d.Id = al.DeviationRowRef
                     INNER JOIN [WorkPlan].[RuleLinks] AS rl ON rl.RowRef = d.Id
                     INNER JOIN [WorkPlan].[Rules] AS ru ON ru.Id = rl.RuleRef
                     WHERE al.AbsenceRowRef = r.Id), 0),
    LastEdit = GETDATE()
FROM [WorkPlan].[Rows] AS r
WHERE r.IsFinalized = 0 AND r.Id IN (" + ids + ");";

        /// <summary>
        /// Deletes the rows in @Rows with their links and with the open additions made from them,
        /// then the addition plans left empty, and recalculates the absence rows they fed.
        /// </summary>
        private static readonly string DeleteRows = @"
INSERT INTO @Rows (Id)
SELECT DISTINCT al.AdditionRowRef
FROM [WorkPlan].[AdditionLinks] AS al
INNER JOIN [WorkPlan].[Rows] AS a ON a.Id = al.AdditionRowRef
WHERE al.DeviationRowRef IN (SELECT Id FROM @Rows) AND a.IsFinalized = 0
  AND al.AdditionRowRef NOT IN (SELECT Id FROM @Rows);

DECLARE @Plans TABLE (Id INT PRIMARY KEY);
INSERT INTO @Plans (Id) SELECT DISTINCT WorkPlanRef FROM [WorkPlan].[Rows] WHERE Id IN (SELECT Id FROM @Rows);

DECLARE @Absences TABLE (Id INT PRIMARY KEY);
INSERT INTO @Absences (Id)
SELECT DISTINCT AbsenceRowRef FROM [WorkPlan].[AbsenceLinks]
WHERE DeviationRowRef IN (SELECT Id FROM @Rows) AND AbsenceRowRef NOT IN (SELECT Id FROM @Rows);

DELETE FROM [WorkPlan].[RuleLinks] WHERE RowRef IN (SELECT Id FROM @Rows);
DELETE FROM [WorkPlan].[AdditionLinks] WHERE AdditionRowRef IN (SELECT Id FROM @Rows) OR DeviationRowRef IN (SELECT Id FROM @Rows);
DELETE FROM [WorkPlan].[AbsenceLinks] WHERE AbsenceRowRef IN (SELECT Id FROM @Rows) OR DeviationRowRef IN (SELECT Id FROM @Rows);
DELETE FROM [WorkPlan].[Rows] WHERE Id IN (SELECT Id FROM @Rows);

DELETE wp FROM [WorkPlan].[WorkPlans] AS wp
WHERE wp.Id IN (SELECT Id FROM @Plans) AND wp.[Type] = 3
  AND NOT EXISTS(SELECT * FROM [WorkPlan].[Rows] WHERE WorkPlanRef = wp.Id);
" + RecalculateAbsenceRows("SELECT Id FROM @Absences");

        private static readonly (string Name, string Parameters, string Body)[] Procedures =
        {
            ("usp_DeleteWorkPlan", "@WorkPlanId INT", @"
DECLARE @Rows TABLE (Id INT PRIMARY KEY);
INSERT INTO @Rows (Id) SELECT Id FROM [WorkPlan].[Rows] WHERE WorkPlanRef = @WorkPlanId;
" + DeleteRows + @"
DELETE FROM [WorkPlan].[Rules] WHERE WorkPlanRef = @WorkPlanId;
DELETE FROM [WorkPlan].[InvoiceRows] WHERE WorkPlanRef = @WorkPlanId;
DELETE FROM [WorkPlan].[PayrollRows] WHERE WorkPlanRef = @WorkPlanId;
DELETE FROM [WorkPlan].[WorkPlans] WHERE Id = @WorkPlanId;"),

            // A finalized row stays, as everywhere else.
            ("usp_DeleteAdditionRow", "@AdditionRowId INT", @"
DECLARE @Rows TABLE (Id INT PRIMARY KEY);
INSERT INTO @Rows (Id) SELECT Id FROM [WorkPlan].[Rows] WHERE Id = @AdditionRowId AND IsFinalized = 0;
" + DeleteRows),

            // Open rows that still follow the rule (status 0) take its amount and times.
            ("usp_UpdateRuleRows", "@RuleId INT", @"
UPDATE r
SET Amount = ru.Amount, FromTime = ru.FromTime, ToTime = ru.ToTime, LastEdit = GETDATE()
FROM [WorkPlan].[Rows] AS r
INNER JOIN [WorkPlan].[RuleLinks] AS rl ON rl.RowRef = r.Id
INNER JOIN [WorkPlan].[Rules] AS ru ON ru.Id = rl.RuleRef
WHERE ru.Id = @RuleId AND r.IsFinalized = 0 AND r.[Status] = 0;
" + RecalculateAbsenceRows(@"SELECT al.AbsenceRowRef FROM [WorkPlan].[AbsenceLinks] AS al
INNER JOIN [WorkPlan].[RuleLinks] AS rl ON rl.RowRef = al.DeviationRowRef WHERE rl.RuleRef = @RuleId")),

            // The caller then generates the rows of the new period; open rows outside it go.
            ("usp_SetRuleStartEndDate", "@WorkPlanId INT, @StartDate DATETIME, @EndDate DATETIME", @"
UPDATE [WorkPlan].[WorkPlans] SET StartDate = @StartDate, EndDate = @EndDate, LastEdit = GETDATE() WHERE Id = @WorkPlanId;

DECLARE @Rows TABLE (Id INT PRIMARY KEY);
INSERT INTO @Rows (Id)
SELECT Id FROM [WorkPlan].[Rows]
WHERE WorkPlanRef = @WorkPlanId AND IsFinalized = 0 AND ([Date] < @StartDate OR [Date] > @EndDate);
" + DeleteRows),

            ("usp_RecalculateAbsenceRow", "@AbsenceRowId INT", RecalculateAbsenceRows("@AbsenceRowId")),

            // Open absence rows that no deviation feeds any more, then absence plans left empty.
            ("usp_CleanupAbsenceRows", "", @"
DELETE r FROM [WorkPlan].[Rows] AS r
INNER JOIN [WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef
WHERE wp.[Type] = 10 AND r.IsFinalized = 0
  AND NOT EXISTS(SELECT * FROM [WorkPlan].[AbsenceLinks] WHERE AbsenceRowRef = r.Id);

DELETE wp FROM [WorkPlan].[WorkPlans] AS wp
WHERE wp.[Type] = 10 AND NOT EXISTS(SELECT * FROM [WorkPlan].[Rows] WHERE WorkPlanRef = wp.Id);"),

            ("usp_DeleteDeviationAbsenceLinks", "@DeviationRowId INT", @"
DECLARE @Absences TABLE (Id INT PRIMARY KEY);
INSERT INTO @Absences (Id) SELECT DISTINCT AbsenceRowRef FROM [WorkPlan].[AbsenceLinks] WHERE DeviationRowRef = @DeviationRowId;
DELETE FROM [WorkPlan].[AbsenceLinks] WHERE DeviationRowRef = @DeviationRowId;
" + RecalculateAbsenceRows("SELECT Id FROM @Absences")),

            // Runs in the batch's transaction on a plan the batch has claimed (status -2); the plan
            // spans its rows' dates.
            ("usp_Import_WorkPlan", "@Import_WorkPlanId INT", @"
DECLARE @WorkPlanId INT;

INSERT INTO [WorkPlan].[WorkPlans] ([Type], [Description], [AdmUserRef], [LastEdit], [Reference], [StartDate], [EndDate],
    [OrderRef], [CustomerRef], [HourActivityRef], [EmployeeRef],
    [Dim1], [Dim2], [Dim3], [Dim4], [Dim5], [Dim6], [Dim7], [Dim8], [Dim9], [Dim10])
SELECT iwp.[Type], iwp.[Description], iwp.[AdmUserRef], GETDATE(), ISNULL(iwp.[Reference], ''),
    ISNULL(d.StartDate, CAST(GETDATE() AS DATE)), ISNULL(d.EndDate, CAST(GETDATE() AS DATE)),
    iwp.[OrderRef], iwp.[CustomerRef], iwp.[HourActivityRef], iwp.[EmployeeRef],
    iwp.[Dim1], iwp.[Dim2], iwp.[Dim3], iwp.[Dim4], iwp.[Dim5], iwp.[Dim6], iwp.[Dim7], iwp.[Dim8], iwp.[Dim9], iwp.[Dim10]
FROM [WorkPlan].[Import_WorkPlans] AS iwp
CROSS APPLY (SELECT MIN([Date]) AS StartDate, MAX([Date]) AS EndDate
             FROM [WorkPlan].[Import_WorkPlanRows] WHERE Import_WorkPlan_Ref = iwp.Id) AS d
WHERE iwp.Id = @Import_WorkPlanId;

SET @WorkPlanId = SCOPE_IDENTITY();

INSERT INTO [WorkPlan].[Rows] ([WorkPlanRef], [Status], [IsFinalized], [LastEdit], [Date], [FromTime], [ToTime], [Amount], [Description])
SELECT @WorkPlanId, 0, 0, GETDATE(), [Date], [FromTime], [ToTime], [Amount], [Description]
FROM [WorkPlan].[Import_WorkPlanRows]
WHERE Import_WorkPlan_Ref = @Import_WorkPlanId;

UPDATE [WorkPlan].[Import_WorkPlans] SET Import_Status = 1 WHERE Id = @Import_WorkPlanId;")
        };

        /// <summary>
        /// Parent tables are created before the tables whose foreign keys point at them, and the
        /// procedures and function are installed after all tables.
        /// </summary>
        public override void Up()
        {
            // DeleteRows deletes plans of type 3 once their last row goes, and
            // usp_CleanupAbsenceRows deletes empty plans of type 10. Every copied column of
            // Import_WorkPlans, Dim1 to Dim10 included, has a column of the same name here, which
            // usp_Import_WorkPlan fills from it.
            CreateTable(
                "WorkPlan.WorkPlans",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    Type = c.Int(nullable: false),
                    Description = c.String(),
                    AdmUserRef = c.Int(nullable: false),
                    LastEdit = c.DateTime(nullable: false),
                    Reference = c.String(),
                    StartDate = c.DateTime(nullable: false),
                    EndDate = c.DateTime(nullable: false),
                    OrderRef = c.Int(nullable: false),
                    CustomerRef = c.Int(nullable: false),
                    HourActivityRef = c.Int(nullable: false),
                    EmployeeRef = c.Int(nullable: false),
                    Dim1 = c.Int(nullable: false),
                    Dim2 = c.Int(nullable: false),
                    Dim3 = c.Int(nullable: false),
                    Dim4 = c.Int(nullable: false),
                    Dim5 = c.Int(nullable: false),
                    Dim6 = c.Int(nullable: false),
                    Dim7 = c.Int(nullable: false),
                    Dim8 = c.Int(nullable: false),
                    Dim9 = c.Int(nullable: false),
                    Dim10 = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.Id)
                .Index(t => t.OrderRef)
                .Index(t => t.EmployeeRef);

            // IsFinalized is an int, and the procedures treat 0 as open. Every procedure that
            // deletes or changes rows touches only open rows, except usp_DeleteWorkPlan, which
            // gathers all rows of the plan. For example, given a new period of day 10 to day 20,
            // usp_SetRuleStartEndDate sends open rows dated day 5 or day 25 through DeleteRows and
            // keeps the finalized ones. The foreign key to WorkPlans has no cascade, so
            // usp_DeleteWorkPlan removes rows, rules, invoice rows and payroll rows before the
            // plan.
            CreateTable(
                "WorkPlan.Rows",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    WorkPlanRef = c.Int(nullable: false),
                    Status = c.Int(nullable: false),
                    IsFinalized = c.Int(nullable: false),
                    LastEdit = c.DateTime(nullable: false),
                    Date = c.DateTime(nullable: false),
                    FromTime = c.DateTime(nullable: false),
                    ToTime = c.DateTime(nullable: false),
                    Amount = c.Decimal(nullable: false, precision: 18, scale: 2),
                    Description = c.String(),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.WorkPlans", t => t.WorkPlanRef)
                .Index(t => t.WorkPlanRef)
                .Index(t => t.Date);

            // usp_UpdateRuleRows copies Amount, FromTime and ToTime from a rule to its linked open
            // rows with status 0. It then recalculates the absence rows fed by any row linked to
            // that rule, whether or not that row was updated.
            CreateTable(
                "WorkPlan.Rules",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    WorkPlanRef = c.Int(nullable: false),
                    Type = c.Int(nullable: false),
                    Interval = c.Int(),
                    Day = c.Int(),
                    Month = c.Int(),
                    WeekDay = c.Int(),
                    WeekDays = c.String(),
                    Number = c.Int(),
                    Amount = c.Decimal(nullable: false, precision: 18, scale: 2),
                    FromTime = c.DateTime(nullable: false),
                    ToTime = c.DateTime(nullable: false),
                    LastEdit = c.DateTime(nullable: false),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.WorkPlans", t => t.WorkPlanRef)
                .Index(t => t.WorkPlanRef);

            // Each link ties a row to a rule. Both foreign keys lack a cascade, so DeleteRows
            // removes these links before the rows. RecalculateAbsenceRows compares a deviation
            // row's amount with the amount of every rule it links to, so a row with two links
            // counts twice.
            CreateTable(
                "WorkPlan.RuleLinks",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    RuleRef = c.Int(nullable: false),
                    RowRef = c.Int(nullable: false),
                    Date = c.DateTime(nullable: false),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.Rules", t => t.RuleRef)
                .ForeignKey("WorkPlan.Rows", t => t.RowRef)
                .Index(t => t.RuleRef)
                .Index(t => t.RowRef);

            // DeleteRows follows these links from deviation rows to the addition rows made from
            // them. Deleting deviation row 7 with open addition row 9 linked to it deletes row 9
            // as well, while a finalized addition stays and only loses the link. Links are removed
            // when either end is deleted, and DeviationRowRef may be null.
            CreateTable(
                "WorkPlan.AdditionLinks",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    AdditionRowRef = c.Int(nullable: false),
                    DeviationRowRef = c.Int(),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.Rows", t => t.AdditionRowRef)
                .ForeignKey("WorkPlan.Rows", t => t.DeviationRowRef)
                .Index(t => t.AdditionRowRef)
                .Index(t => t.DeviationRowRef);

            // RecalculateAbsenceRows sums, over the deviation rows linked here, the rule amount
            // minus the row amount wherever the rule amount is larger. A deviation of 3 against a
            // rule of 8 adds 5 and one of 9 against 8 adds 0, so the absence row gets 5; an
            // absence row with no links gets 0. usp_DeleteDeviationAbsenceLinks reads the affected
            // absence rows before deleting the links, since afterwards the join could no longer
            // find them.
            CreateTable(
                "WorkPlan.AbsenceLinks",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    AbsenceRowRef = c.Int(nullable: false),
                    DeviationRowRef = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.Rows", t => t.AbsenceRowRef)
                .ForeignKey("WorkPlan.Rows", t => t.DeviationRowRef)
                .Index(t => t.AbsenceRowRef)
                .Index(t => t.DeviationRowRef);

            // usp_DeleteWorkPlan deletes these before the plan, as the foreign key has no cascade.
            CreateTable(
                "WorkPlan.InvoiceRows",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    WorkPlanRef = c.Int(nullable: false),
                    Amount = c.Decimal(nullable: false, precision: 18, scale: 2),
                    Price = c.Decimal(nullable: false, precision: 18, scale: 2),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.WorkPlans", t => t.WorkPlanRef)
                .Index(t => t.WorkPlanRef);

            // usp_DeleteWorkPlan clears these before the plan, for the same foreign key reason as
            // InvoiceRows.
            CreateTable(
                "WorkPlan.PayrollRows",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    WorkPlanRef = c.Int(nullable: false),
                    PayrollRef = c.Int(nullable: false),
                    Amount = c.Decimal(nullable: false, precision: 18, scale: 2),
                    Rate = c.Decimal(nullable: false, precision: 18, scale: 2),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.WorkPlans", t => t.WorkPlanRef)
                .Index(t => t.WorkPlanRef);

            // Neither reference has a foreign key, and only OrderRef is indexed.
            CreateTable(
                "WorkPlan.SubstituteCandidateLinks",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    OrderRef = c.Int(nullable: false),
                    EmployeeRef = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.Id)
                .Index(t => t.OrderRef);

            // One color code per entry, indexed by EmployeeRef; the schema sets no unique key on
            // the employee, so one employee can have several entries.
            CreateTable(
                "WorkPlan.EmployeeColors",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    EmployeeRef = c.Int(nullable: false),
                    ColorCode = c.String(),
                })
                .PrimaryKey(t => t.Id)
                .Index(t => t.EmployeeRef);

            // No foreign key: the log outlives deleted plans.
            CreateTable(
                "WorkPlan.ChangeLog",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    Date = c.DateTime(nullable: false),
                    WorkPlanRef = c.Int(nullable: false),
                    UserId = c.Int(nullable: false),
                    TableName = c.String(),
                    ColumnName = c.String(),
                    RowId = c.Int(nullable: false),
                    OldValue = c.String(),
                    NewValue = c.String(),
                })
                .PrimaryKey(t => t.Id)
                .Index(t => t.WorkPlanRef);

            // Id is not an identity column, so each type is inserted with its id given.
            CreateTable(
                "WorkPlan.OrderBudgetTypes",
                c => new
                {
                    Id = c.Int(nullable: false),
                    Name = c.String(maxLength: 100),
                })
                .PrimaryKey(t => t.Id);

            // OrderBudgetTemplateId and BudgetTypeId have no foreign keys, so removing a template
            // or type leaves the budgets that name it in place.
            CreateTable(
                "WorkPlan.OrderBudgets",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    OrderBudgetTemplateId = c.Int(nullable: false),
                    Description = c.String(),
                    OrderRef = c.Int(nullable: false),
                    BudgetTypeId = c.Int(nullable: false),
                    StartDate = c.DateTime(nullable: false),
                    EndDate = c.DateTime(nullable: false),
                })
                .PrimaryKey(t => t.Id)
                .Index(t => t.OrderRef);

            // Deleting a budget cascades to its details and, through the next table, to their
            // adjustments.
            CreateTable(
                "WorkPlan.OrderBudgetDetails",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    OrderBudgetId = c.Int(nullable: false),
                    StartDate = c.DateTime(nullable: false),
                    EndDate = c.DateTime(nullable: false),
                    Amount = c.Decimal(nullable: false, precision: 18, scale: 2),
                    OriginalAmount = c.Decimal(nullable: false, precision: 18, scale: 2),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.OrderBudgets", t => t.OrderBudgetId, cascadeDelete: true)
                .Index(t => t.OrderBudgetId);

            // The database fills Created with GETDATE() when an insert leaves it out.
            CreateTable(
                "WorkPlan.OrderBudgetDetailAdjustments",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    OrderBudgetDetailId = c.Int(nullable: false),
                    Comment = c.String(),
                    AmountChange = c.Decimal(nullable: false, precision: 18, scale: 2),
                    Signature = c.String(),
                    Created = c.DateTime(nullable: false, defaultValueSql: "GETDATE()"),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.OrderBudgetDetails", t => t.OrderBudgetDetailId, cascadeDelete: true)
                .Index(t => t.OrderBudgetDetailId);

            // Deleting a template cascades to its template details, but not to budgets whose
            // OrderBudgetTemplateId names it.
            CreateTable(
                "WorkPlan.OrderBudgetTemplates",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    Description = c.String(),
                    OrderRef = c.Int(nullable: false),
                    BudgetTypeId = c.Int(nullable: false),
                    DistributionKey = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.Id);

            CreateTable(
                "WorkPlan.OrderBudgetTemplateDetails",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    OrderBudgetTemplateId = c.Int(nullable: false),
                    DistributionMode = c.Int(nullable: false),
                    Amount = c.Decimal(nullable: false, precision: 18, scale: 2),
                    Monday = c.Boolean(nullable: false),
                    Tuesday = c.Boolean(nullable: false),
                    Wednesday = c.Boolean(nullable: false),
                    Thursday = c.Boolean(nullable: false),
                    Friday = c.Boolean(nullable: false),
                    Saturday = c.Boolean(nullable: false),
                    Sunday = c.Boolean(nullable: false),
                    WeekdaysIntervalMode = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.OrderBudgetTemplates", t => t.OrderBudgetTemplateId, cascadeDelete: true)
                .Index(t => t.OrderBudgetTemplateId);

            // usp_Import_WorkPlan copies one entry into WorkPlans and moves Import_Status from the
            // default 0 to 1. A null Reference is stored as an empty string there, and
            // Import_BatchRef may stay null.
            CreateTable(
                "WorkPlan.Import_WorkPlans",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    AdmUserRef = c.Int(nullable: false),
                    Type = c.Int(nullable: false),
                    Description = c.String(),
                    Reference = c.String(),
                    OrderRef = c.Int(nullable: false),
                    CustomerRef = c.Int(nullable: false),
                    HourActivityRef = c.Int(nullable: false),
                    EmployeeRef = c.Int(nullable: false),
                    Dim1 = c.Int(nullable: false),
                    Dim2 = c.Int(nullable: false),
                    Dim3 = c.Int(nullable: false),
                    Dim4 = c.Int(nullable: false),
                    Dim5 = c.Int(nullable: false),
                    Dim6 = c.Int(nullable: false),
                    Dim7 = c.Int(nullable: false),
                    Dim8 = c.Int(nullable: false),
                    Dim9 = c.Int(nullable: false),
                    Dim10 = c.Int(nullable: false),
                    Import_Status = c.Int(nullable: false, defaultValue: 0),
                    Import_BatchRef = c.Int(),
                })
                .PrimaryKey(t => t.Id);

            // The imported plan spans the earliest to the latest Date of these rows: rows on day 3
            // and day 9 give a plan from day 3 to day 9, and an import with no rows gets today for
            // both ends. The rows arrive with Status and IsFinalized 0, and they go with their
            // import entry by cascade.
            CreateTable(
                "WorkPlan.Import_WorkPlanRows",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    Import_WorkPlan_Ref = c.Int(nullable: false),
                    LastEdit = c.DateTime(nullable: false),
                    Date = c.DateTime(nullable: false),
                    FromTime = c.DateTime(nullable: false),
                    ToTime = c.DateTime(nullable: false),
                    Amount = c.Decimal(nullable: false, precision: 18, scale: 2),
                    Description = c.String(),
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("WorkPlan.Import_WorkPlans", t => t.Import_WorkPlan_Ref, cascadeDelete: true)
                .Index(t => t.Import_WorkPlan_Ref);

            // The tables below are used through SQL only.
            CreateTable(
                "WorkPlan.Settings",
                c => new
                {
                    Name = c.String(nullable: false, maxLength: 100),
                    Value = c.String(),
                })
                .PrimaryKey(t => t.Name);

            // The composite key allows one value per user, category and name.
            CreateTable(
                "WorkPlan.UserSettings",
                c => new
                {
                    UserId = c.Int(nullable: false),
                    Category = c.String(nullable: false, maxLength: 100),
                    Name = c.String(nullable: false, maxLength: 100),
                    Value = c.String(),
                })
                .PrimaryKey(t => new { t.UserId, t.Category, t.Name });

            // fn_GetSubordinateUserIds walks these links level by level. With links 1 to 2, 2 to 3
            // and 3 to 1, user 1 gets 2, then 3, and the link back to 1 is skipped, so the next
            // round adds nothing and the loop ends. The key forbids a duplicate pair.
            CreateTable(
                "WorkPlan.SupervisorUserLinks",
                c => new
                {
                    SupervisorUserRef = c.Int(nullable: false),
                    SubordinateUserRef = c.Int(nullable: false),
                })
                .PrimaryKey(t => new { t.SupervisorUserRef, t.SubordinateUserRef });

            // Keyed by UserNumber, which callers supply since it is not an identity column.
            CreateTable(
                "WorkPlan.users",
                c => new
                {
                    UserNumber = c.Int(nullable: false),
                    Name = c.String(maxLength: 100),
                })
                .PrimaryKey(t => t.UserNumber);

            // The composite index on TableName and RowId serves finding a lock by table and row;
            // TableName is non-Unicode text of at most 100 characters.
            CreateTable(
                "WorkPlan.RecordLocks",
                c => new
                {
                    Id = c.Int(nullable: false, identity: true),
                    Expires = c.DateTime(nullable: false),
                    TableName = c.String(nullable: false, maxLength: 100, unicode: false),
                    RowId = c.Int(nullable: false),
                    UserId = c.Int(nullable: false),
                })
                .PrimaryKey(t => t.Id)
                .Index(t => new { t.TableName, t.RowId });

            // Keyed by the row it belongs to, so each row has at most one approval. The cascade
            // means any procedure that deletes rows, DeleteRows included, removes their approvals
            // too.
            CreateTable(
                "WorkPlan.Approval",
                c => new
                {
                    RowId = c.Int(nullable: false),
                    IsConfirmed = c.Boolean(nullable: false),
                    ConfirmationDate = c.DateTime(),
                    ConfirmedByUserId = c.Int(nullable: false),
                    IsApproved = c.Boolean(nullable: false),
                    EmployeeApprovalStatus = c.Int(nullable: false),
                    CompanyApprovalStatus = c.Int(nullable: false),
                    LastEdit = c.DateTime(nullable: false),
                })
                .PrimaryKey(t => t.RowId)
                .ForeignKey("WorkPlan.Rows", t => t.RowId, cascadeDelete: true);

            // Each body is wrapped as CREATE PROCEDURE with SET NOCOUNT ON, which suppresses the
            // row-count messages of its statements. An empty Parameters string, as for
            // usp_CleanupAbsenceRows, yields a procedure without parameters.
            foreach (var procedure in Procedures)
            {
                Sql($"CREATE PROCEDURE [WorkPlan].[{procedure.Name}] {procedure.Parameters}\nAS\nBEGIN\nSET NOCOUNT ON;\n{procedure.Body}\nEND");
            }

            // The users that @UserId supervises, directly or through others; a loop rather than a
            // recursive query, so that a cycle of links ends.
            Sql(@"CREATE FUNCTION [WorkPlan].[fn_GetSubordinateUserIds] (@UserId INT)
RETURNS @Result TABLE (SubordinateUserId INT PRIMARY KEY)
AS
BEGIN
    INSERT INTO @Result (SubordinateUserId)
    SELECT DISTINCT SubordinateUserRef FROM [WorkPlan].[SupervisorUserLinks]
    WHERE SupervisorUserRef = @UserId AND SubordinateUserRef <> @UserId;

    WHILE @@ROWCOUNT > 0
        INSERT INTO @Result (SubordinateUserId)
        SELECT DISTINCT l.SubordinateUserRef
        FROM [WorkPlan].[SupervisorUserLinks] AS l
        INNER JOIN @Result AS r ON r.SubordinateUserId = l.SupervisorUserRef
        WHERE l.SubordinateUserRef <> @UserId
          AND NOT EXISTS(SELECT * FROM @Result WHERE SubordinateUserId = l.SubordinateUserRef);

    RETURN;
END");
        }

        /// <summary>
        /// Undoes Up in reverse: the function and procedures first, then the tables with dependents
        /// before the tables their foreign keys point to, and finally the schema.
        /// </summary>
        public override void Down()
        {
            Sql("DROP FUNCTION [WorkPlan].[fn_GetSubordinateUserIds]");
            foreach (var procedure in Procedures)
            {
                Sql($"DROP PROCEDURE [WorkPlan].[{procedure.Name}]");
            }

            // The list is the creation order reversed, so Approval goes before Rows and Rows
            // before WorkPlans. Moving a name ahead of a table that references it makes the drop
            // fail on the foreign key.
            foreach (var table in new[]
                     {
                         "Approval", "RecordLocks", "users", "SupervisorUserLinks", "UserSettings", "Settings", "Import_WorkPlanRows", "Import_WorkPlans",
                         "OrderBudgetTemplateDetails", "OrderBudgetTemplates", "OrderBudgetDetailAdjustments", "OrderBudgetDetails", "OrderBudgets", "OrderBudgetTypes", "ChangeLog", "EmployeeColors",
                         "SubstituteCandidateLinks", "PayrollRows", "InvoiceRows", "AbsenceLinks", "AdditionLinks", "RuleLinks", "Rules", "Rows", "WorkPlans"
                     })
            {
                DropTable("WorkPlan." + table);
            }

            // SQL Server drops a schema only when nothing is left in it, so this must come after
            // every table, procedure and function.
            Sql("DROP SCHEMA [WorkPlan]");
        }
    }
}
