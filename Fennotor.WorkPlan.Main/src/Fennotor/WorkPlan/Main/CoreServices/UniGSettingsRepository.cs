using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    /// <summary>
    /// The ERP user's settings in t.[WorkPlan].[UserSettings]. Nothing is cached, so every window
    /// sees what the others wrote. Before the schema exists Get returns null, so the language can be
    /// read ahead of the database-version check.
    /// </summary>
    internal class UniGSettingsRepository : IGSettingsRepository
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly IUniLoginInfo uniLoginInfo;

        public UniGSettingsRepository(IConnectionFactory connectionFactory, IUniLoginInfo uniLoginInfo)
        {
            this.connectionFactory = connectionFactory;
            this.uniLoginInfo = uniLoginInfo;
        }

        public string Get(string category, string name)
        {
            const string sql = @"IF OBJECT_ID(N't.[WorkPlan].[UserSettings]', N'U') IS NOT NULL
SELECT [Value] FROM t.[WorkPlan].[UserSettings] WHERE UserId = @0 AND Category = @1 AND Name = @2;";
            return (string)connectionFactory.ExecuteScalar(sql, uniLoginInfo.UserId, category, name);
        }

        public void Set(string category, string name, string value)
        {
            const string sql = @"UPDATE t.[WorkPlan].[UserSettings] SET [Value] = @3 WHERE UserId = @0 AND Category = @1 AND Name = @2;
IF @@ROWCOUNT < 1 INSERT INTO t.[WorkPlan].[UserSettings] ([UserId], [Category], [Name], [Value]) VALUES (@0, @1, @2, @3);";
            connectionFactory.ExecuteNonQuery(sql, uniLoginInfo.UserId, category, name, value);
        }
    }
}
