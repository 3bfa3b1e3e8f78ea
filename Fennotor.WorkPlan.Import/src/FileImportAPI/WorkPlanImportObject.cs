/*
 * Is the object that import scripts fill: the script gets a WorkPlan from CreateWorkPlan, adds
 * rows with CreateRow, sets their fields and calls Submit. Submitting appends the plan to
 * WorkPlans and raises WorkPlanAdded, then WorkPlanRowAdded for each row the plan has at that
 * moment. Nothing is listed or announced before Submit, and each plan keeps a reference back to
 * this object for that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fennotor.WorkPlan.Data;

namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public class WorkPlanImportObject
    {
        public class ItemEventArgs<T> : EventArgs
        {
            public T Item { get; private set; }

            public ItemEventArgs(T item)
            {
                Item = item;
            }
        }

        public event EventHandler<ItemEventArgs<WorkPlan>> WorkPlanAdded;

        public event EventHandler<ItemEventArgs<WorkPlanRow>> WorkPlanRowAdded;


        // Emulates event methods
        private void OnWorkPlanAdded(WorkPlan workPlan)
        {
            // Handlers run synchronously inside Submit, so a handler that throws stops the
            // remaining row events, while the plan stays in WorkPlans.
            if (WorkPlanAdded != null)
                WorkPlanAdded(this, new ItemEventArgs<WorkPlan>(workPlan));
        }
        private void OnWorkPlanRowAdded(WorkPlanRow workPlanRow)
        {
            if (WorkPlanRowAdded != null)
                WorkPlanRowAdded(this, new ItemEventArgs<WorkPlanRow>(workPlanRow));
        }

        public List<WorkPlan> WorkPlans { get; private set; }

        public WorkPlanImportObject()
        {
            WorkPlans = new List<WorkPlan>();
        }

        public WorkPlan CreateWorkPlan()
        {
            // The new plan is not added to WorkPlans; a plan the script never submits is dropped.
            return new WorkPlan(this);
        }

        public void Submit(WorkPlan workPlan)
        {
            // Contains compares by reference, since WorkPlan does not override Equals, so two
            // separate plans with equal fields are both added. A plan submitted with two rows
            // raises one WorkPlanAdded and two WorkPlanRowAdded; submitting it again raises
            // nothing, even for rows created in between.
            if (WorkPlans.Contains(workPlan))
                return; // Don't add the same work plan twice

            WorkPlans.Add(workPlan);
            OnWorkPlanAdded(workPlan);

            // Fire events for all rows as well.
            foreach (var workPlanRow in workPlan.Rows)
                OnWorkPlanRowAdded(workPlanRow);
        }

        public class WorkPlan
        {
            private WorkPlanImportObject importer;

            public int Type { get; set; }
            public string Description { get; set; }
            public int OrderRef { get; set; }
            public int EmployeeRef { get; set; }
            public int CustomerRef { get; set; }
            public int HourActivityRef { get; set; }
            public int Dim1 { get; set; }
            public int Dim2 { get; set; }
            public int Dim3 { get; set; }
            public int Dim4 { get; set; }
            public int Dim5 { get; set; }
            public int Dim6 { get; set; }
            public int Dim7 { get; set; }
            public int Dim8 { get; set; }
            public int Dim9 { get; set; }
            public int Dim10 { get; set; }
            public string Reference { get; set; }

            public List<WorkPlanRow> Rows { get; private set; }
            
            public WorkPlan(WorkPlanImportObject importer)
            {
                this.importer = importer;

                // Description stays null and every reference and dimension stays 0; only Type and
                // Reference get explicit defaults.
                Type = (int)WorkPlanRegType.Single; // default
                Reference = String.Empty;
                Rows = new List<WorkPlanRow>();
            }

            public WorkPlanRow CreateRow()
            {
                // The row joins Rows at creation, even if the script never sets its fields; rows
                // created after Submit still land in Rows but raise no WorkPlanRowAdded.
                var row = new WorkPlanRow(this);

                Rows.Add(row);

                return row;
            }

            public override string ToString()
            {
                return string.Format("{0} (Type: {1}, Ordre: {2}, Ansatt: {3})", Description, Type, OrderRef, EmployeeRef);
            }

            public void Submit()
            {
                importer.Submit(this);
            }
        }

        public class WorkPlanRow
        {
            private WorkPlan workPlan;

            public string Description { get; set; }
            public DateTime Date { get; set; }
            public DateTime FromTime { get; set; }
            public DateTime ToTime { get; set; }
            public decimal Amount { get; set; }

            public WorkPlanRow(WorkPlan workPlan)
            {
                this.workPlan = workPlan;

                // Both times start equal, so an unset row has a zero-length span; Date keeps
                // DateTime's default and Amount stays 0.
                FromTime = new DateTime(1899, 12, 30, 0, 0, 0); // Reasonable defaults
                ToTime = new DateTime(1899, 12, 30, 0, 0, 0);   // Reasonable defaults
            }

            public override string ToString()
            {
                var line = Description == null ? "" : Description;
                return String.Format("{0} (Dato: {1}, Antall: {2})", line, Date, Amount);
            }
        }
    }
}
