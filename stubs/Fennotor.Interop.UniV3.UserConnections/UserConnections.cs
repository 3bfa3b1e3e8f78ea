// Stands in for the ERP's user-connection interop (Fennotor.Interop.UniV3.UserConnections): a
// logged-on ERP client session with its SQL access. Parameters are one-based (@1, @2, ...).
using System;
using System.Data;

namespace Fennotor.Interop.UniV3.UserConnections
{
    public interface IUniClientConnection
    {
        /// <summary>
        /// The ERP session object of this connection.
        /// </summary>
        object US { get; }
        int UniUserID { get; }
        int ClientNo { get; }
        int ClientYear { get; }
        int Execute(string sql, params object[] args);
        T GetSQL<T>(string sql, params object[] args);
        DataTable ExecuteDataTable(string sql, params object[] args);
        /// <summary>
        /// Disposing the result before CommitTransaction rolls the transaction back.
        /// </summary>
        IDisposable BeginTransaction();
        void CommitTransaction();
    }

    public interface IInstanceConnection
    {
        void Close();
    }
}
