/*
 * Caches the WorkPlan settings table in memory: the constructor reads every Name/Value row once,
 * Get answers from that cache, and Set writes through to the table and then to the cache. Changes
 * made to the table by others after construction are not seen.
 */
using Fennotor.Connections;
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common.Extensions;
using System.Collections.Generic;

namespace Fennotor.WorkPlan.Main.CoreServices
{
    internal class DbSettingsRepository : ISettingsRepository
    {
        IConnectionFactory connectionFactory;        
        Dictionary<string, string> settings;

        public DbSettingsRepository(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            var map = new Dictionary<string, string>();
            using (var connection = connectionFactory.OpenConnection())
            using (var reader = connection.ExecuteReader("SELECT Name, Value FROM t.[WorkPlan].[Settings];"))
            {
                while(reader.Read())
                {
                    var key = reader.GetString(0);
                    var value = reader[1];
                    // Add throws if the query returns the same name twice; a database NULL becomes
                    // a null string.
                    map.Add(key, value == System.DBNull.Value ? null : value.ToString());
                }
            }

            settings = map;
        }

        public string Get(string name)
        {
            // An unknown name and a stored NULL both return null, so callers cannot tell them
            // apart.
            if (!settings.ContainsKey(name))
                return null;

            return settings[name];
        }

        public void Set(string name, string value)
        {
            // Updates first and inserts only when no row matched, so one call handles both new and
            // existing names; @0 is the name, @1 the value.
            const string sql = @"UPDATE t.[WorkPlan].[Settings] SET [Value] = @1 WHERE Name = @0;
IF @@ROWCOUNT < 1 INSERT INTO t.[WorkPlan].[Settings] ([Name], [Value]) VALUES (@0, @1);";
            // The cache is updated after the write, so a failed write leaves it as the table is.
            connectionFactory.ExecuteNonQuery(sql, name, value);
            settings[name] = value;
        }
    }
}
