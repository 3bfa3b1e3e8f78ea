/*
 * Edits the invoice and payroll lines of one single plan. Load opens a work plan database that
 * stays open and loads both line sets as tracked entities. Save compares the tracked entities with
 * the edited collections: it removes the dropped lines, adds the new ones, saves, and disposes the
 * database. Load must therefore run before every Save.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// The invoice and payroll lines of one single plan; Save stores added, changed and removed
    /// lines.
    /// </summary>
    public class InvoicePayrollViewModel : ViewModelBase
    {
        private readonly IWorkPlanDbSource workPlanDbSource;
        /// <summary>
        /// The database lives from Load until Save disposes it.
        /// </summary>
        private WorkPlanDB db;
        private ObservableCollection<WorkPlanInvoiceRow> invoiceRows = new ObservableCollection<WorkPlanInvoiceRow>();
        private ObservableCollection<WorkPlanPayrollRow> payrollRows = new ObservableCollection<WorkPlanPayrollRow>();

        public InvoicePayrollViewModel(IWorkPlanDbSource workPlanDbSource)
        {
            this.workPlanDbSource = workPlanDbSource;
        }

        public int WorkPlanRef { get; set; }

        public ObservableCollection<WorkPlanInvoiceRow> InvoiceRows
        {
            get { return invoiceRows; }
            private set { Set(ref invoiceRows, value); }
        }

        public ObservableCollection<WorkPlanPayrollRow> PayrollRows
        {
            get { return payrollRows; }
            private set { Set(ref payrollRows, value); }
        }

        public void Load()
        {
            db = workPlanDbSource.CreateWorkPlanDb();
            db.Open();
            // The entities are tracked, so their Local view holds the loaded lines that Save
            // compares against.
            InvoiceRows = new ObservableCollection<WorkPlanInvoiceRow>(db.UniT.WorkPlanInvoiceRows.Where(r => r.WorkPlanRef == WorkPlanRef));
            PayrollRows = new ObservableCollection<WorkPlanPayrollRow>(db.UniT.WorkPlanPayrollRows.Where(r => r.WorkPlanRef == WorkPlanRef));
        }

        /// <summary>
        /// Every invoice line needs an amount.
        /// </summary>
        public bool Validate()
        {
            // Payroll lines are not checked.
            return InvoiceRows.All(r => r.Amount != 0);
        }

        public void Save()
        {
            var uniT = db.UniT;
            // Removal happens before the new lines are added, so the loop can only drop loaded
            // lines that are no longer in the edited collection.
            uniT.WorkPlanInvoiceRows.RemoveRange(uniT.WorkPlanInvoiceRows.Local.Where(r => !InvoiceRows.Contains(r)).ToList());
            uniT.WorkPlanPayrollRows.RemoveRange(uniT.WorkPlanPayrollRows.Local.Where(r => !PayrollRows.Contains(r)).ToList());
            // Id 0 marks a line made after Load. It is attached to this plan before it is added.
            foreach (var row in InvoiceRows.Where(r => r.Id == 0))
            {
                row.WorkPlanRef = WorkPlanRef;
                uniT.WorkPlanInvoiceRows.Add(row);
            }
            foreach (var row in PayrollRows.Where(r => r.Id == 0))
            {
                row.WorkPlanRef = WorkPlanRef;
                uniT.WorkPlanPayrollRows.Add(row);
            }
            db.Save();
            db.Dispose();
        }
    }
}
