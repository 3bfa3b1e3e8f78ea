using System.Data.Entity;

namespace Fennotor.WorkPlan.Data.EFModels.UniC
{
    /// <summary>
    /// The client's company database (uni_ClientNo), the host's tables, read only.
    /// </summary>
    public class UniCDbContext : DbContext
    {
        static UniCDbContext()
        {
            Database.SetInitializer<UniCDbContext>(null);
        }

        public UniCDbContext(string connectionString)
            : base(connectionString)
        {
        }

        public DbSet<ORDRE> ORDRE { get; set; }
        public DbSet<tl_Employee> tl_Employee { get; set; }
    }
}
