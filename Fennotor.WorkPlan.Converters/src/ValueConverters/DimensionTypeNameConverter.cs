/*
 * Gives the display name of a dimension type number, registered as "DimensionTypeName". When the
 * source has no name, key 5 becomes "Dim5", the same text GetDimTypeNameExtension uses as its
 * fallback.
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;

namespace Fennotor.WorkPlan.Converters.ValueConverters
{    
    public class DimensionTypeNameConverter : NameValueConverter
    {
        private IDimensionTypeNameSource nameSource;

        public DimensionTypeNameConverter(
            IDimensionTypeNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key) ?? string.Format("Dim{0}", key);
        }
    }
}
