/*
 * A Cache specialization that supplies a value for a key by running one SQL query, with the key
 * bound as the @Key parameter.
 */
using Dapper;
using Fennotor.Common.Utils;
using Fennotor.WorkPlan.Common.Extensions;
using System;

namespace Fennotor.WorkPlan.Data.NameSources
{
    public class NameCache<TKey, TValue> : Cache<TKey, TValue>
    {
        private IConnectionFactory _connectionFactory;
        private string query;

        public NameCache(IConnectionFactory connectionFactory, string query)
            : base(TimeSpan.FromMinutes(1))
        {
            _connectionFactory = connectionFactory;
            this.query = query;
        }

        /// <summary>
        /// Opens a new connection for each fetch and disposes it afterwards. ExecuteScalar returns
        /// the first column of the first row, and Dapper gives default(TValue), which is null for
        /// strings, when no row comes back.
        /// </summary>
        protected override TValue FetchNewValue(TKey key)
        {
            using (var db = _connectionFactory.OpenConnection())
            {
                return db.ExecuteScalar<TValue>(query, new { Key = key });
            }
        }
    }
}
