/*
 * Names a payroll entry by its salary type. The inner query takes the SalaryType of the Payroll
 * row with the given ID, and TOP 1 keeps only one such row. The outer query combines that type's
 * ID and Typename into the result.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class PayrollNameSource : IPayrollNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public PayrollNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "SELECT (lnt.ID + ' ' + lnt.Typename) FROM y..LN_TransType AS lnt WHERE lnt.ID = (SELECT TOP 1 p.SalaryType FROM t..Payroll AS p WHERE p.ID = @Key);");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
