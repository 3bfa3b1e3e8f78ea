/*
 * Wraps a client connection so that disposing the wrapper closes it through the
 * IInstanceConnection interface, then constructs and at once disposes a ScopedUS over the
 * connection's US.
 */
#region

using System;
using Fennotor.Interop.UniV3.UserConnections;
using Fennotor.WorkPlan.Common;

#endregion

namespace Fennotor.WorkPlan.UniInterop
{
    public class ScopedUniClientConnection : IDisposable
    {
        private readonly IUniClientConnection uniClientConnection;

        public ScopedUniClientConnection(IUniClientConnection uniClientConnection)
        {
            this.uniClientConnection = uniClientConnection;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the wrapped connection does not implement
        /// IInstanceConnection, and then ScopedUS is never created.
        /// </summary>
        public void Dispose()
        {
            ((IInstanceConnection)uniClientConnection).Close();
            using (new ScopedUS(uniClientConnection.US))
            {
            }
        }
    }
}
