/*
 * Produces a US object on request by handing creation to the connection info supplied at
 * construction, which is the factory's only state.
 */
using Fennotor.Connections.Uni;
using Fennotor.Connections.USInterop;

namespace Fennotor.WorkPlan.UniInterop
{
    public class UniUSFactory : IUniUSFactory
    {
        private readonly IUniConnectionInfo _uniConnectionInfo;

        public UniUSFactory(IUniConnectionInfo uniConnectionInfo)
        {
            _uniConnectionInfo = uniConnectionInfo;
        }

        /// <summary>
        /// The result is typed as object, so callers must cast it themselves.
        /// </summary>
        public object CreateUniUS()
        {
            return _uniConnectionInfo.CreateUS();
        }
    }
}
