/*
 * Creates a DimensionNameSource for each requested dimension type, all sharing one connection
 * factory. Each call returns a new instance with its own cache.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class DimensionNameSourceFactory : IDimensionNameSourceFactory
    {
        private IConnectionFactory connectionFactory;

        public DimensionNameSourceFactory(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public IDimensionNameSource CreateDimensionNameSource(int dimType)
        {
            return new DimensionNameSource(connectionFactory, dimType);
        }
    }
}
