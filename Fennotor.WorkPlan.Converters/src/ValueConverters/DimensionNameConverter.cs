/*
 * Looks up names of one dimension's values through a name source the factory builds for that
 * dimension number. It is kept out of the type scan; SharedConverters creates it explicitly as
 * Dim1Name to Dim10Name.
 */
using Fennotor.WorkPlan.Data.NameSources;
using Fennotor.WorkPlan.Injection;

namespace Fennotor.WorkPlan.Converters.ValueConverters
{    
    [NoAutoRegistration]
    public class DimensionNameConverter : NameValueConverter
    {
        private IDimensionNameSource nameSource;

        public DimensionNameConverter(
            IDimensionNameSourceFactory dimensionNameSourceFactory,
            int dimType)
        {
            nameSource = dimensionNameSourceFactory.CreateDimensionNameSource(dimType);
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
