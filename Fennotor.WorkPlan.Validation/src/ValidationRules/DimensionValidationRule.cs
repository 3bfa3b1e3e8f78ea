/*
 * Validates a number against one dimension type in table Dimensjon. The value is parsed as in the
 * other rules, zero passes, and a nonzero number must exist and not be ended. The display name
 * used in messages is read once from Dimensjonstype and kept for the life of the instance.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Controls;

using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.Connections.Extensions;

namespace Fennotor.WorkPlan.Validation.ValidationRules
{
    public class DimensionValidationRule : CachingValidationRule
    {
        private IConnectionFactory connectionFactory;
        /// <summary>
        /// The dimension type this instance checks; SharedValidationRules builds it with a value
        /// from 1 to 10.
        /// </summary>
        private int dimType;

        private string dimName;
        /// <summary>
        /// Queried on first use. If the lookup gives no string, the name falls back to "Dim" plus
        /// the type, e.g. "Dim3", and since the field is then set it is never queried again.
        /// </summary>
        private string DimName
        {
            get
            {
                if (dimName == null)
                {
                    dimName = GetDimName() ?? string.Format("Dim{0}", dimType);
                }
                return dimName;
            }
        }

        public DimensionValidationRule(IConnectionFactory connectionFactory, int dimType)
        {
            this.connectionFactory = connectionFactory;
            this.dimType = dimType;
        }

        protected virtual string GetDimName()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                return connection.ExecuteScalar("SELECT Navn FROM y..Dimensjonstype WHERE ID = @0;", dimType) as string;
            }
        }

        /// <summary>
        /// Uses two queries so the message can tell the cases apart. No row gives "eksisterer
        /// ikke", while a row whose Ended is set gives "er avsluttet". An Ended of null or 0 counts
        /// as open.
        /// </summary>
        protected virtual ValidationResult DoValidateDimension(int dimRef)
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                if(connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM y..Dimensjon WHERE DimType = @0 AND DimTall = @1);", dimType, dimRef) == null)
                {
                    return new ValidationResult(false, string.Format("{0} eksisterer ikke.", DimName));
                }
                else if (connection.ExecuteScalar("SELECT 1 WHERE EXISTS(SELECT * FROM y..Dimensjon WHERE DimType = @0 AND DimTall = @1 AND ISNULL(Ended,0) = 0);", dimType, dimRef) == null)
                {
                    return new ValidationResult(false, string.Format("{0} er avsluttet.", DimName));
                }
                return ValidationResult.ValidResult;
            }
        }

        protected sealed override ValidationResult DoValidate(object value)
        {
            int dimRef;
            if (value is int)
            {
                dimRef = (int)value;
            }
            else
            {
                if (!int.TryParse(value.ToString(), out dimRef))
                {
                    // The name is lowered here, so "Dim3" appears as "dim3nr". Reading DimName may
                    // run the name query even on a parse failure.
                    return new ValidationResult(false, string.Format("Verdien er ikke et gyldig {0}nr.", DimName.ToLower()));
                }
            }

            if (dimRef == 0)
            {
                return ValidationResult.ValidResult;
            }

            return DoValidateDimension(dimRef);
        }
    }
}
