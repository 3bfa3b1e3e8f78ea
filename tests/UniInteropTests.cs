using System;
using System.Data;
using Fennotor.Interop.UniV3.UserConnections;
using Fennotor.WorkPlan.UniInterop;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class UniInteropTests
    {
        private class ClientConnection : IUniClientConnection, IInstanceConnection
        {
            public bool Closed;
            public object US => null;
            public int UniUserID => 5;
            public int ClientNo => 1;
            public int ClientYear => 2026;
            public void Close() { Closed = true; }
            public int Execute(string sql, params object[] args) => throw new NotSupportedException();
            public T GetSQL<T>(string sql, params object[] args) => throw new NotSupportedException();
            public DataTable ExecuteDataTable(string sql, params object[] args) => throw new NotSupportedException();
            public IDisposable BeginTransaction() => throw new NotSupportedException();
            public void CommitTransaction() => throw new NotSupportedException();
        }

        [Fact]
        public void ScopedConnection_ClosesTheConnectionWhenDisposed()
        {
            var connection = new ClientConnection();

            using (new ScopedUniClientConnection(connection))
            {
                Assert.False(connection.Closed);
            }

            Assert.True(connection.Closed);
        }
    }
}
