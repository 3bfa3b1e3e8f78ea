/*
 * Holds the shared test doubles and the data-layer tests built on them. FakeConnectionFactory
 * gives ADO.NET connections whose commands all return to the factory's Scalar, NonQuery or Reader.
 * FakeDb answers those calls through a delegate and records values by position; TableDb answers
 * with DataTables and records values by name. MemoryDb backs a WorkPlanDB and UniTDbContext
 * instances with shared lists and numbers new records on save, and OfflineEF has to be touched
 * before any context is built. The assembly attribute installs UserHomeTestFramework, which points
 * the per-user folders at a fresh temp folder before any test runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Exceptions;
using Fennotor.WorkPlan.Data.NameSources;
using Fennotor.WorkPlan.Data.Services;
using Fennotor.WorkPlan.Injection;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using WorkPlanDB = Fennotor.WorkPlan.Data.Main.WorkPlanDB;
using WorkPlanEntity = Fennotor.WorkPlan.Data.EFModels.WorkPlan.WorkPlan;

[assembly: TestFramework("Fennotor.WorkPlan.Tests.UserHomeTestFramework", "Fennotor.WorkPlan.Tests")]

namespace Fennotor.WorkPlan.Tests
{
    /// <summary>
    /// The ADO.NET plumbing the test databases share: each command hands its work to the database.
    /// </summary>
    internal abstract class FakeConnectionFactory : IConnectionFactory
    {
        /// <summary>
        /// The database name that every connection from this factory reports and puts into its
        /// connection string.
        /// </summary>
        private readonly string database;

        protected FakeConnectionFactory(string database) { this.database = database; }

        /// <summary>
        /// Each call gives a new, closed connection; every one of them sends its commands back to
        /// this factory.
        /// </summary>
        public DbConnection CreateConnection() => new Connection(this);

        /// <summary>
        /// The ExecuteScalar, ExecuteNonQuery and ExecuteReader calls of every command land in
        /// these three, whichever connection made the command.
        /// </summary>
        protected abstract object Scalar(DbCommand command);
        protected abstract int NonQuery(DbCommand command);
        protected abstract DbDataReader Reader(DbCommand command);

        /// <summary>
        /// Only tracks open and closed state; ChangeDatabase does nothing, and beginning a
        /// transaction throws NotSupportedException.
        /// </summary>
        private class Connection : DbConnection
        {
            private readonly FakeConnectionFactory db;
            private ConnectionState state;
            /// <summary>
            /// Always names host dbhost, with the factory's database as the catalog.
            /// </summary>
            public Connection(FakeConnectionFactory db) { this.db = db; ConnectionString = "Data Source=dbhost;Initial Catalog=" + db.database; }
            public override string ConnectionString { get; set; }
            public override string Database => db.database;
            public override string DataSource => "dbhost";
            public override string ServerVersion => "";
            public override ConnectionState State => state;
            public override void ChangeDatabase(string databaseName) { }
            public override void Close() { state = ConnectionState.Closed; }
            public override void Open() { state = ConnectionState.Open; }
            protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();
            protected override DbCommand CreateDbCommand() => new Command(db, this);
        }

        private class Command : DbCommand
        {
            private readonly FakeConnectionFactory db;
            private readonly DbConnection connection;
            /// <summary>
            /// The parameter collection is taken from a fresh SqlCommand, so adding parameters,
            /// Contains by name and the accepted parameter type all follow SqlClient.
            /// </summary>
            private readonly SqlParameterCollection parameters = new SqlCommand().Parameters;
            public Command(FakeConnectionFactory db, DbConnection connection) { this.db = db; this.connection = connection; }
            public override string CommandText { get; set; }
            public override int CommandTimeout { get; set; }
            public override CommandType CommandType { get; set; }
            public override bool DesignTimeVisible { get; set; }
            public override UpdateRowSource UpdatedRowSource { get; set; }
            /// <summary>
            /// The setter is ignored: a command stays with the connection that made it.
            /// </summary>
            protected override DbConnection DbConnection { get => connection; set { } }
            protected override DbParameterCollection DbParameterCollection => parameters;
            protected override DbTransaction DbTransaction { get; set; }
            public override void Cancel() { }
            public override void Prepare() { }
            /// <summary>
            /// Returns SqlParameter, the type the borrowed collection accepts.
            /// </summary>
            protected override DbParameter CreateDbParameter() => new SqlParameter();
            /// <summary>
            /// Execution is the factory's job; the command itself only holds text and parameters.
            /// </summary>
            public override object ExecuteScalar() => db.Scalar(this);
            public override int ExecuteNonQuery() => db.NonQuery(this);
            protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => db.Reader(this);
        }
    }

    /// <summary>
    /// A database for tests: records each statement with its parameter values and answers it
    /// through Answer (a list answers as rows). Like SQL Server, it refuses an @N with no parameter.
    /// </summary>
    internal class FakeDb : FakeConnectionFactory
    {
        /// <summary>
        /// One entry per executed command, in order: its text and its parameter values in the order
        /// they were added, with DBNull turned into null.
        /// </summary>
        public List<(string Sql, object[] Args)> Statements = new List<(string, object[])>();
        /// <summary>
        /// Called with the text and those values; the default answers null to every statement.
        /// </summary>
        public Func<string, object[], object> Answer = (sql, args) => null;

        public FakeDb() : base("master") { }

        protected override object Scalar(DbCommand command)
        {
            // Executing on a connection that was never opened fails the test, so code under test
            // has to call Open first.
            Assert.Equal(ConnectionState.Open, command.Connection.State);
            // Every @ followed by digits in the text needs a parameter of that name: text that
            // uses @0 and @1 with only @0 added throws before anything is recorded.
            foreach (Match m in Regex.Matches(command.CommandText, @"@\d+"))
                if (!command.Parameters.Contains(m.Value))
                    throw new InvalidOperationException("Must declare the scalar variable " + m.Value);
            var args = command.Parameters.Cast<DbParameter>().Select(p => p.Value == DBNull.Value ? null : p.Value).ToArray();
            Statements.Add((command.CommandText, args));
            // The statement is recorded before Answer runs, so it appears in Statements even when
            // Answer throws.
            return Answer(command.CommandText, args);
        }

        /// <summary>
        /// A non-query goes through the same checks and recording; a null answer counts as 0 rows,
        /// true as 1 and 9 as 9.
        /// </summary>
        protected override int NonQuery(DbCommand command) => Convert.ToInt32(Scalar(command) ?? 0);

        protected override DbDataReader Reader(DbCommand command)
        {
            var table = new DataTable();
            table.Columns.Add("Value", typeof(object));
            // For a reader, Answer has to give a sequence; each element becomes a row of the
            // single column Value, so an answer of new[] { 3, 4 } reads as two rows.
            foreach (var value in (System.Collections.IEnumerable)Scalar(command))
                table.Rows.Add(value);
            return table.CreateDataReader();
        }
    }

    /// <summary>
    /// A database whose queries answer with tables and whose statements are recorded with their
    /// parameters by name (without '@').
    /// </summary>
    internal class TableDb : FakeConnectionFactory
    {
        public List<(string Sql, Dictionary<string, object> Args)> Statements = new List<(string, Dictionary<string, object>)>();
        /// <summary>
        /// Picks the table a reader returns from the SQL text; by default every query reads an
        /// empty table.
        /// </summary>
        public Func<string, DataTable> Tables = sql => new DataTable();
        /// <summary>
        /// The row count a non-query reports for the given text; 1 by default.
        /// </summary>
        public Func<string, int> Affected = sql => 1;

        public TableDb() : base("unit_12") { }

        /// <summary>
        /// Builds a table from comma-separated column names and rows given in the same order, e.g.
        /// Table("Id,Name", new object[] { 1, null }, new object[] { 2, "x" }) gives an int Id and
        /// a string Name whose first value is DBNull.
        /// </summary>
        public static DataTable Table(string columns, params object[][] rows)
        {
            var table = new DataTable();
            var names = columns.Split(',');
            for (int i = 0; i < names.Length; i++)
                table.Columns.Add(names[i], rows.Select(r => r[i]).First(v => v != null).GetType());
            foreach (var row in rows)
                table.Rows.Add(row.Select(v => v ?? DBNull.Value).ToArray());
            return table;
        }

        private void Record(DbCommand command)
        {
            Statements.Add((command.CommandText, command.Parameters.Cast<DbParameter>()
                .ToDictionary(p => p.ParameterName.TrimStart('@'), p => p.Value == DBNull.Value ? null : p.Value)));
        }

        /// <summary>
        /// A scalar is recorded and always answers null.
        /// </summary>
        protected override object Scalar(DbCommand command) { Record(command); return null; }
        protected override int NonQuery(DbCommand command) { Record(command); return Affected(command.CommandText); }
        /// <summary>
        /// Tables is asked again on every read, with the SQL text as its key.
        /// </summary>
        protected override DbDataReader Reader(DbCommand command) { Record(command); return Tables(command.CommandText).CreateDataReader(); }
    }

    /// <summary>
    /// Settings stored by name; Get gives null for a name that was never set, and collection
    /// initializers fill it as they would a dictionary.
    /// </summary>
    internal class FakeSettings : Dictionary<string, string>, ISettingsRepository
    {
        public string Get(string name) { string value; return TryGetValue(name, out value) ? value : null; }
        public void Set(string name, string value) { this[name] = value; }
    }

    internal class FakeUserSettings : Dictionary<string, string>, IGSettingsRepository
    {
        /// <summary>
        /// Keys join category and name with a slash, so ("grid", "width") is stored as grid/width.
        /// </summary>
        public string Get(string category, string name) { string value; return TryGetValue(category + "/" + name, out value) ? value : null; }
        public void Set(string category, string name, string value) { this[category + "/" + name] = value; }
    }

    internal class KeyStrings : IStringProvider
    {
        /// <summary>
        /// Any text asked for comes back as its own key.
        /// </summary>
        public string Get(string key) { return key; }
        /// <summary>
        /// Never looks anything up; the given default is always returned.
        /// </summary>
        public string GetOrDefault(string key, string defaultValue) { return defaultValue; }
    }

    internal class FakeLogin : IUniLoginInfo
    {
        /// <summary>
        /// User 5 of client 12 with ClientYear 2024 by default; tests check these values where they
        /// reach SQL parameters.
        /// </summary>
        public int UserId { get; set; } = 5;
        public int ClientNo { get; set; } = 12;
        public int ClientYear { get; set; } = 2024;
        public string UserName { get; set; }
    }

    /// <summary>
    /// All rights are off and the employee is 0 until a test sets them.
    /// </summary>
    internal class FakeAccess : IUniAccessInfo
    {
        public bool IsAdmin { get; set; }
        public bool HasTimeregAllMenusAccess { get; set; }
        public bool HasBudgetAccess { get; set; }
        public int EmployeeRef { get; set; }
        public bool IsEmployeeLocked { get; set; }
    }

    internal class ActionLog : List<IUserAction>, IUserActionLogger
    {
        /// <summary>
        /// Keeps every action in the order logged, so a test can read them back as a list.
        /// </summary>
        public void UserAction(IUserAction userAction) { Add(userAction); }
    }

    /// <summary>
    /// EF asks the server for its version when it first builds a model, and there is none here.
    /// Every test class that makes a context calls Use() first: the handler must be in before EF
    /// loads its configuration.
    /// </summary>
    internal static class OfflineEF
    {
        private class ServerVersion : IManifestTokenResolver
        {
            /// <summary>
            /// Any connection gets the same fixed token, so the model can be built without opening
            /// one.
            /// </summary>
            public string ResolveManifestToken(DbConnection connection) => "2008";
        }

        static OfflineEF()
        {
            // Runs once per AppDomain, from the static constructor, and replaces EF's token
            // resolver with the fixed one whenever a configuration loads.
            DbConfiguration.Loaded += (s, e) => e.ReplaceService<IManifestTokenResolver>((service, key) => new ServerVersion());
        }

        /// <summary>
        /// The body is empty; calling it makes the runtime run the static constructor first.
        /// </summary>
        public static void Use() { }
    }

    /// <summary>
    /// A DbSet whose queries run on a list.
    /// </summary>
    internal class MemorySet<T> : DbSet<T>, IQueryable<T> where T : class
    {
        /// <summary>
        /// The backing list; tests seed and inspect it directly, bypassing Add.
        /// </summary>
        public readonly List<T> Items = new List<T>();
        /// <summary>
        /// Runs after each Add; MemoryDb uses it to fill in the other end of a relation.
        /// </summary>
        public Action<T> OnAdd = item => { };

        /// <summary>
        /// Needs a public parameterless constructor on T.
        /// </summary>
        public override T Create() => Activator.CreateInstance<T>();
        public override T Add(T entity) { Items.Add(entity); OnAdd(entity); return entity; }
        public override T Remove(T entity) { Items.Remove(entity); return entity; }
        /// <summary>
        /// Copies the entities first, so removing a sequence drawn from Items itself does not
        /// change the list while it is being read.
        /// </summary>
        public override IEnumerable<T> RemoveRange(IEnumerable<T> entities) { var list = entities.ToList(); list.ForEach(e => Items.Remove(e)); return list; }
        /// <summary>
        /// Include does nothing: navigation properties hold whatever the test has set on the
        /// objects.
        /// </summary>
        public override DbQuery<T> Include(string path) => this;
        Type IQueryable.ElementType => typeof(T);
        /// <summary>
        /// Queries on the set are rebuilt over the current list each time and run as LINQ to
        /// Objects, so they see items added since.
        /// </summary>
        Expression IQueryable.Expression => Items.AsQueryable().Expression;
        IQueryProvider IQueryable.Provider => Items.AsQueryable().Provider;
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    /// <summary>
    /// Plan 1, the plans' and the budgets' tables as lists; each WorkPlanDB and context it makes
    /// works on them, and a save numbers the new records.
    /// </summary>
    internal class MemoryDb : IWorkPlanDbSource, IFactory<UniTDbContext>
    {
        /// <summary>
        /// Written to Created on each new adjustment at save time, so tests can compare against it.
        /// </summary>
        public static readonly DateTime Stamp = new DateTime(2025, 5, 5);
        /// <summary>
        /// Answers every connection made through this MemoryDb and through the WorkPlanDBs it
        /// builds.
        /// </summary>
        public readonly FakeDb Commands = new FakeDb();
        public readonly FakeSettings Settings = new FakeSettings();
        /// <summary>
        /// Starts with a single plan, Id 1, which tests fetch with Single().
        /// </summary>
        public readonly MemorySet<WorkPlanEntity> Plans = new MemorySet<WorkPlanEntity> { Items = { new WorkPlanEntity { Id = 1 } } };
        public readonly MemorySet<WorkPlanRow> Rows = new MemorySet<WorkPlanRow>();
        public readonly MemorySet<HourActivity> Activities = new MemorySet<HourActivity>();
        public readonly MemorySet<WorkPlanRule> Rules = new MemorySet<WorkPlanRule>();
        public readonly MemorySet<WorkPlanRuleLink> RuleLinks = new MemorySet<WorkPlanRuleLink>();
        public readonly MemorySet<WorkPlanAdditionLink> AdditionLinks = new MemorySet<WorkPlanAdditionLink>();
        public readonly MemorySet<OrderBudget> Budgets = new MemorySet<OrderBudget>();
        public readonly MemorySet<OrderBudgetDetail> Details = new MemorySet<OrderBudgetDetail>();
        public readonly MemorySet<OrderBudgetDetailAdjustment> Adjustments = new MemorySet<OrderBudgetDetailAdjustment>();
        public readonly MemorySet<OrderBudgetTemplate> Templates = new MemorySet<OrderBudgetTemplate>();
        public readonly MemorySet<OrderBudgetTemplateDetail> TemplateDetails = new MemorySet<OrderBudgetTemplateDetail>();

        public MemoryDb()
        {
            // As EF fixes up the other end of a relation when a record is added.
            Details.OnAdd = d => (d.Budget.Details ?? (d.Budget.Details = new List<OrderBudgetDetail>())).Add(d);
            // A detail needs its Budget, and an adjustment its Detail, set before Add, because the
            // fix-up reads it.
            Adjustments.OnAdd = a => (a.Detail.Adjustments ?? (a.Detail.Adjustments = new List<OrderBudgetDetailAdjustment>())).Add(a);
        }

        public ISettingsRepository GetSettings() => Settings;
        public System.Data.Common.DbConnection CreateConnection() => Commands.CreateConnection();
        /// <summary>
        /// Built over Commands, this MemoryDb, a fresh FakeLogin and Settings, with the two
        /// remaining arguments null.
        /// </summary>
        public WorkPlanDB CreateWorkPlanDb() => new WorkPlanDB(Commands, null, this, new FakeLogin(), Settings, null);
        /// <summary>
        /// Every context made works on the same lists, so whatever one saves, the next one sees.
        /// </summary>
        public UniTDbContext Create() => new Context(this);

        /// <summary>
        /// Gives each item whose Id is 0 the current maximum plus one, in list order. The maximum
        /// is taken again for each item, so with ids 1 and 4 present two new items get 5 and 6, and
        /// in a set holding only new items they get 1 and 2.
        /// </summary>
        private static void Number<T>(MemorySet<T> set, Func<T, int> getId, Action<T, int> setId) where T : class
        {
            foreach (var item in set.Items.Where(i => getId(i) == 0).ToList())
                setId(item, set.Items.Max(getId) + 1);
        }

        private class Context : UniTDbContext
        {
            private readonly MemoryDb db;

            /// <summary>
            /// The sets are swapped for the MemoryDb's lists straight after the base constructor
            /// runs.
            /// </summary>
            public Context(MemoryDb db) : base("Data Source=nohost", 1)
            {
                this.db = db;
                WorkPlans = db.Plans;
                WorkPlanRows = db.Rows;
                HourActivity = db.Activities;
                WorkPlanRules = db.Rules;
                WorkPlanRuleLinks = db.RuleLinks;
                WorkPlanAdditionLinks = db.AdditionLinks;
                OrderBudgets = db.Budgets;
                OrderBudgetDetails = db.Details;
                OrderBudgetDetailAdjustments = db.Adjustments;
                OrderBudgetTemplates = db.Templates;
                OrderBudgetTemplateDetails = db.TemplateDetails;
            }

            /// <summary>
            /// New records get the next Id and their keys; adjustments the time the database stamps.
            /// </summary>
            public override int SaveChanges()
            {
                // Order matters: rows, budgets and details are numbered before the detail and
                // adjustment keys are copied from their parents' Ids below.
                Number(db.Rows, r => r.Id, (r, id) => r.Id = id);
                Number(db.Budgets, b => b.Id, (b, id) => b.Id = id);
                Number(db.Details, d => d.Id, (d, id) => d.Id = id);
                // An adjustment gets its Id and the Stamp time together, and only when it is new.
                Number(db.Adjustments, a => a.Id, (a, id) => { a.Id = id; a.Created = Stamp; });
                // Keys are copied for every record on each save, not just new ones, so a detail
                // moved to another budget takes that budget's Id.
                db.Details.Items.ForEach(d => d.OrderBudgetId = d.Budget.Id);
                db.Adjustments.Items.ForEach(a => a.OrderBudgetDetailId = a.Detail.Id);
                // Always reports 0 records written.
                return 0;
            }
        }
    }

    /// <summary>
    /// Under Mono the per-user application data folders follow XDG_CONFIG_HOME and XDG_DATA_HOME.
    /// They are set once, to a folder of this run, before any test runs (the config provider reads
    /// its paths once).
    /// </summary>
    internal static class UserHome
    {
        /// <summary>
        /// A fresh GUID-named folder under the temp path for each run; only the name is made here,
        /// and the code that writes into it creates the folders.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "workplan-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A static constructor runs once per AppDomain, on first use of Folder, and the variables
        /// it sets apply to the whole process.
        /// </summary>
        static UserHome()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
        }
    }

    /// <summary>
    /// xUnit's framework with UserHome set when it starts, while no test runs: a variable set while
    /// another thread reads the environment (WinForms reading DISPLAY) can hide that thread's value.
    /// </summary>
    public class UserHomeTestFramework : XunitTestFramework
    {
        public UserHomeTestFramework(IMessageSink messageSink) : base(messageSink)
        {
            // Reading Folder is what runs UserHome's static constructor, here at framework
            // start-up.
            _ = UserHome.Folder;
        }
    }

    public class DataTests
    {
        [Fact]
        public void NameSource_LooksUpEachKeyOnceAndKeepsTheName()
        {
            // Answers each lookup with a name built from its first parameter value.
            var db = new FakeDb { Answer = (sql, args) => "Order " + args[0] };
            var source = new OrderNameSource(db);

            Assert.Equal("Order 5", source.GetName(5));
            Assert.Equal("Order 5", source.GetName(5));
            Assert.Equal("Order 6", source.GetName(6));
            // Two lookups for three calls: the repeated key is served from the name kept after its
            // first lookup.
            Assert.Equal(2, db.Statements.Count);
        }

        [Fact]
        public void RegisterCollection_KeepsItsEntriesForTheCollectionAndNoneAsASingleService()
        {
            var first = new ServiceRegistrationInfo(typeof(IDisposable), typeof(MemoryStream));
            var second = new ServiceRegistrationInfo(typeof(IDisposable), typeof(StringWriter));

            // ServiceImplementations is static and outlives each test, so the checks below look
            // only at IDisposable entries.
            ServiceImplementations.RegisterCollection(first);
            ServiceImplementations.RegisterCollection(second);

            Assert.DoesNotContain(ServiceImplementations.GetRegistrations(), r => r.Interface == typeof(IDisposable));
            // Collection entries come back in the order they were registered.
            Assert.Equal(new[] { first, second }, ServiceImplementations.GetCollectionRegistrations().Where(r => r.Interface == typeof(IDisposable)));
        }

        [Fact]
        public void Registrator_MapsEachNameSourceInterfaceToItsClass_ButNotTheDimensionSource()
        {
            ServiceRegistrator.Initialize();
            var registrations = ServiceImplementations.GetRegistrations();

            // Exactly ten registered interfaces derive from INameSource, and DimensionNameSource
            // is never the class behind any registration.
            Assert.Equal(10, registrations.Count(r => typeof(INameSource).IsAssignableFrom(r.Interface)));
            Assert.Contains(registrations, r => r.Interface == typeof(IOrderNameSource) && r.Implementation == typeof(OrderNameSource));
            Assert.Contains(registrations, r => r.Interface == typeof(IRecordLockService) && r.Implementation == typeof(RecordLockService));
            Assert.DoesNotContain(registrations, r => r.Implementation == typeof(DimensionNameSource));
        }

        [Fact]
        public void UserLocks_LockedEmployeeIsHeldToThemselvesAndTheirDepartment()
        {
            // Every statement answers 7, which becomes the department the employee is held to.
            var db = new FakeDb { Answer = (sql, args) => 7 };
            var settings = new FakeSettings { { "workplan.lock_employee_to_department", "true" } };

            var locks = new UserLocks(db, new FakeLogin(), new FakeAccess { EmployeeRef = 42, IsEmployeeLocked = true }, settings);

            Assert.Equal((42, 7), (locks.Employee, locks.Dim2));
            // The department lookup runs once, with the employee ref from the access info as its
            // only value.
            Assert.Equal(new object[] { 42 }, db.Statements.Single().Args);
        }

        [Fact]
        public void UserLocks_AdminIsNeverRestricted()
        {
            var db = new FakeDb { Answer = (sql, args) => 7 };
            var settings = new FakeSettings { { "workplan.lock_employee_to_department", "true" } };

            var locks = new UserLocks(db, new FakeLogin(), new FakeAccess { IsAdmin = true, EmployeeRef = 42, IsEmployeeLocked = true }, settings);

            // With IsAdmin set, the locked employee and the department setting are ignored and no
            // SQL runs.
            Assert.Equal((0, 0), (locks.Employee, locks.Dim2));
            Assert.Empty(db.Statements);
        }

        [Fact]
        public void RecordLock_OnALockedRowThrows()
        {
            // The default FakeDb answers null to the insert, which the service is expected to
            // treat as a lock already held.
            var service = new RecordLockService(new FakeDb(), new FakeLogin());

            var e = Assert.Throws<RecordLockException>(() => service.AcquireLock("Rows", 3, TimeSpan.FromMinutes(1)));
            Assert.Equal(("Rows", 3), (e.TableName, e.RowId));
        }

        [Fact]
        public void RecordLock_RenewsAndReleasesItsOwnLock()
        {
            // INSERT statements answer 9, used as the lock's id; every other statement answers 1,
            // and Renew is expected to return true.
            var db = new FakeDb { Answer = (sql, args) => sql.Contains("INSERT") ? 9 : 1 };

            var held = new RecordLockService(db, new FakeLogin()).AcquireLock("Rows", 3, TimeSpan.FromMinutes(1));
            Assert.True(held.Renew());
            held.Dispose();

            // Statements run in the order acquire, renew, release; the acquire's first values are
            // table, row and FakeLogin's user id 5.
            Assert.Equal(new object[] { "Rows", 3, 5 }, db.Statements[0].Args.Take(3));
            Assert.Equal(9, db.Statements[1].Args[0]);
            Assert.Contains("DELETE", db.Statements[2].Sql);
            // The release deletes by the lock id alone.
            Assert.Equal(new object[] { 9 }, db.Statements[2].Args);
        }
    }
}
