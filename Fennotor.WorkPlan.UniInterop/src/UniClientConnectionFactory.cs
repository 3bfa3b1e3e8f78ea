/*
 * Supplies client connections through the IFactory interface by passing each Create call on to the
 * connection info given at construction.
 */
#region

using Fennotor.Connections.Uni;
using Fennotor.Connections.UserConnectionsInterop;
using Fennotor.Interop.UniV3.UserConnections;
using Fennotor.WorkPlan.Common;

#endregion

namespace Fennotor.WorkPlan.UniInterop
{
    public class UniClientConnectionFactory : IFactory<IUniClientConnection>
    {
        private readonly IUniConnectionInfo uniConnectionInfo;

        public UniClientConnectionFactory(IUniConnectionInfo uniConnectionInfo)
        {
            this.uniConnectionInfo = uniConnectionInfo;
        }

        /// <summary>
        /// Nothing is cached here, so each call returns whatever CreateUniClientConnection yields
        /// for that call.
        /// </summary>
        public IUniClientConnection Create()
        {
            return uniConnectionInfo.CreateUniClientConnection();
        }
    }
}
