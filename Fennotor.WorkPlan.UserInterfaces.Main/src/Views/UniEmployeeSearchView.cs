/*
 * Lets the user pick an employee through the Uni "ComSearchtl_Employee" smart search and stores
 * the chosen employee number in Result. Search turns the user's employee lock and the
 * ShowInactiveEmployees flag into SQL clauses joined with " AND ". It opens a scoped connection
 * from the factory for the dialog and accepts only an integer result. Cancels and errors end with
 * false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Fennotor.Common.Utils;
using Fennotor.Interop.UniV3.SearchGUI;
using Fennotor.WorkPlan.UI.Interfaces;
using Fennotor.WorkPlan.UniInterop;
using Fennotor.Interop.UniV3.UserConnections;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public class UniEmployeeSearchView : IEmployeeSearchView
    {
        private readonly IFactory<IUniClientConnection> uniClientConnectionFactory;

        private ISettingsRepository settings;

        private Data.IUserLocks userLocks;

        public int Result { get; private set; }

        public UniEmployeeSearchView(IFactory<IUniClientConnection> uniClientConnectionFactory, ISettingsRepository settings, Data.IUserLocks userLocks)
        {
            this.uniClientConnectionFactory = uniClientConnectionFactory;
            this.settings = settings;
            this.userLocks = userLocks;
        }

        public bool Search(string search)
        {
            var lstWhere = new System.Collections.Generic.List<string>();

            // A positive employee lock limits the choice to that one employee, e.g. Employee = 42
            // gives "EmployeeNumber = 42".
            if (this.userLocks.Employee > 0)
            {
                lstWhere.Add("EmployeeNumber = " + this.userLocks.Employee);
            }

            // ShowInactiveEmployees defaults to false, so unless the caller sets it, employees
            // with any details row whose EmpStatus is nonzero are excluded. With both clauses the
            // filter reads "EmployeeNumber = 42 AND NOT EXISTS(...)".
            if (!this.ShowInactiveEmployees)
            {
                // Do not show inactive employees
                lstWhere.Add("NOT EXISTS(SELECT * FROM y..LN_EmployeeDetails AS x WHERE x.EmpNo = te.EmployeeNumber AND x.EmpStatus <> 0)");
            }

            try
            {
                string strWhereAddExtra = null;
                if (lstWhere != null)
                    strWhereAddExtra = string.Join(" AND ", lstWhere);

                IUniClientConnection uniConnection = uniClientConnectionFactory.Create();

                using (new ScopedUniClientConnection(uniConnection))
                {
                    var smartSearch = new UniSmartSearch(uniConnection, "ComSearchtl_Employee", strWhereAddExtra);

                    string result = smartSearch.Show("c..c_name.name=" + search, Cursor.Position);

                    int employeeNumber = 0;
                    // A non-numeric result returns false and leaves Result unchanged.
                    if (int.TryParse(result, out employeeNumber))
                    {
                        this.Result = employeeNumber;
                        return true;
                    }
                }
            }
            catch (Fennotor.Common.Exceptions.UserCancelledException)
            {

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return false;
        }

        public bool ShowInactiveEmployees { get; set; }
    }
}
