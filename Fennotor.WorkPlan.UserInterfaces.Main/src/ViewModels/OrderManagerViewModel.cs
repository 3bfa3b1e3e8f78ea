/*
 * Keeps the substitute candidate links of one order in step with the database. Setting OrderRef
 * queries the links, and every add or remove writes straight through the connection factory and
 * then queries again, so Links always reflects the stored rows. The two commands wrap AddEmployee
 * and Remove with guards on the current input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dapper;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The employees who may stand in on an order (its substitute candidate links): list, add and
    /// remove.
    /// </summary>
    public class OrderManagerViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private int orderRef;
        private IList<CandidateLink> links = new List<CandidateLink>();

        public OrderManagerViewModel(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            // Add needs both an order and an employee above zero, and Remove needs a current link,
            // so Remove is never invoked with a null link through the command.
            AddCommand = new DelegateCommand(o => AddEmployee(), o => OrderRef > 0 && EmployeeRef > 0);
            RemoveCommand = new DelegateCommand(o => Remove(CurrentLink), o => CurrentLink != null);
        }

        public int OrderRef
        {
            get { return orderRef; }
            set
            {
                Set(ref orderRef, value);
                Refresh();
            }
        }

        /// <summary>
        /// The employee to add.
        /// </summary>
        public int EmployeeRef { get; set; }

        public IList<CandidateLink> Links
        {
            get { return links; }
            private set { Set(ref links, value); }
        }

        public CandidateLink CurrentLink { get; set; }

        public ICommand AddCommand { get; }
        public ICommand RemoveCommand { get; }

        public void Refresh()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // The anonymous object binds @OrderRef by name, and the result is sorted by
                // employee number.
                Links = connection.Query<CandidateLink>("SELECT Id, EmployeeRef FROM t.[WorkPlan].[SubstituteCandidateLinks] WHERE OrderRef = @OrderRef ORDER BY EmployeeRef;",
                    new { OrderRef }).ToList();
            }
        }

        /// <summary>
        /// An employee already linked to the order is not linked twice.
        /// </summary>
        public void AddEmployee()
        {
            // INSERT ... SELECT with NOT EXISTS turns a duplicate add into a no-op, and @0 and @1
            // are bound in order from the two trailing arguments.
            connectionFactory.ExecuteNonQuery(@"INSERT INTO t.[WorkPlan].[SubstituteCandidateLinks] (OrderRef, EmployeeRef)
SELECT @0, @1 WHERE NOT EXISTS(SELECT * FROM t.[WorkPlan].[SubstituteCandidateLinks] WHERE OrderRef = @0 AND EmployeeRef = @1);", OrderRef, EmployeeRef);
            Refresh();
        }

        public void Remove(CandidateLink link)
        {
            // Deletes by the link's own Id, so a null link throws before any SQL runs.
            connectionFactory.ExecuteNonQuery("DELETE FROM t.[WorkPlan].[SubstituteCandidateLinks] WHERE Id = @0;", link.Id);
            Refresh();
        }

        /// <summary>
        /// Dapper fills Id and EmployeeRef by matching column names.
        /// </summary>
        public class CandidateLink
        {
            public int Id { get; set; }
            public int EmployeeRef { get; set; }
        }
    }
}
