using System.Data.Common;

namespace Fennotor.WorkPlan
{
    /// <summary>
    /// Creates unopened connections to the client's databases.
    /// </summary>
    public interface IConnectionFactory
    {
        DbConnection CreateConnection();
    }
}
