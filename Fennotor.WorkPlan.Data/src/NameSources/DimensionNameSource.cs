/*
 * Looks up a dimension value's name within one dimension type fixed at construction. The type
 * number is written into the SQL text, while the value number is bound as @Key through a
 * NameCache.
 */
using Fennotor.WorkPlan.Injection;

namespace Fennotor.WorkPlan.Data.NameSources
{
    /// <summary>
    /// ServiceRegistrator skips types that carry this attribute, so instances come from
    /// DimensionNameSourceFactory instead.
    /// </summary>
    [NoAutoRegistration]
    public class DimensionNameSource : IDimensionNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public int DimType { get; private set; }

        public DimensionNameSource(IConnectionFactory connectionFactory, int dimType)
        {
            this.connectionFactory = connectionFactory;
            this.DimType = dimType;

            nameCache = new NameCache<int, string>(this.connectionFactory,
                $"SELECT Navn FROM y..Dimensjon WHERE DimType = {this.DimType} AND DimTall = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
