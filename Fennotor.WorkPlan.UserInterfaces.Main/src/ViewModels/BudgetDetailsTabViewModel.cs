/*
 * Builds a read-only tab that lists the order budgets for the current selection, together with the
 * detail period that contains the selected date. Refresh opens a database from the injected source
 * and collects order references from the work plans that pass the selection's group and week
 * filters. It then loads those orders' budgets with their details and turns each budget into a
 * BudgetViewRow holding nested BudgetDetailViewRows. HasChanges always returns false and Save is
 * empty, so nothing is written back. Each row type raises PropertyChanged only when a setter
 * receives a different value.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.Resources;
using System.Data.Entity;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection.Filters;
using Fennotor.WorkPlan.Data.Main.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    public class BudgetDetailsTabViewModel : IDetailTabViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Refresh asks this source for a new database on every call and disposes it afterwards, so
        /// the view model holds no open connection between refreshes.
        /// </summary>
        private IWorkPlanDbSource workPlanDbSource;
        private ISelection selection;
        private readonly IStringProvider strings;

        private ObservableCollection<BudgetViewRow> budgetRows;
        /// <summary>
        /// Refresh replaces the whole collection rather than editing it in place.
        /// ObservableCollection does not override Equals, so the check compares references, and
        /// every refresh that assigns a new collection raises the event.
        /// </summary>
        public ObservableCollection<BudgetViewRow> BudgetRows
        {
            get { return this.budgetRows; }
            private set
            {
                if (Equals(this.budgetRows, value))
                {
                    return;
                }
                this.budgetRows = value;
                this.OnPropertyChanged(nameof(this.BudgetRows));
            }
        }



        public BudgetDetailsTabViewModel(IWorkPlanDbSource workPlanDbSource, ISelection selection, IStringProvider strings)
        {
            this.workPlanDbSource = workPlanDbSource;
            this.selection = selection;
            this.strings = strings;
        }

        #region Implementation of IDetailTabViewModel
        public int OrderPriority => 10;
        public string HeaderText => strings.Get("workplan.budget_details.tab_header");
        /// <summary>
        /// Rows are only ever rebuilt from the database and never edited here, so there is never
        /// pending state for Save to write.
        /// </summary>
        public bool HasChanges()
        {
            return false;
        }

        public void Save()
        {
        }

        /// <summary>
        /// The budgets of the orders of the plans shown in the selected week (in order mode, of the
        /// selected order). The detail columns show the budget period holding the selected date and
        /// the hours of the order's rows counted against it.
        /// </summary>
        public void Refresh()
        {
            // Dropping the time part lets the inclusive period test below match on whole days. For
            // example, a selection at 14:30 on a detail's EndDate still matches, provided EndDate
            // is stored at midnight.
            var date = selection.ActiveSelection.Date.Date;
            // The using block disposes the database at its closing brace. The ObservableCollection
            // constructor enumerates the projection below, including GetSumHoursInPeriod, while
            // the database is still open, so that enumeration must stay inside this block.
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                // The list is materialized so the next query can use it in Contains, which Entity
                // Framework turns into an IN list. Distinct keeps one entry per order, even when
                // several plans share it.
                var orders = db.UniT.WorkPlans.Where(selection.ForGroup()).Where(selection.ActiveInWeek()).Select(wp => wp.OrderRef).Distinct().ToList();
                // In order mode, the selected order is added even when none of its plans fall in
                // the week, so its budgets still appear. A duplicate entry here does not affect
                // Contains.
                if (selection.GroupMode == GroupMode.Order)
                    orders.Add(selection.ActiveSelection.GroupRef);
                // Include loads all details in the same query, so the later enumerations of
                // budget.Details run in memory. Budgets are sorted only by OrderRef, so the order
                // of several budgets for the same order is left to the database.
                var budgets = db.UniT.OrderBudgets.Include(b => b.Details).Where(b => orders.Contains(b.OrderRef)).OrderBy(b => b.OrderRef).ToList();

                BudgetRows = new ObservableCollection<BudgetViewRow>(budgets.Select(budget =>
                {
                    // The nested detail rows are sorted by StartDate for display. The match below,
                    // however, searches Details in the order in which they were loaded.
                    var row = new BudgetViewRow
                    {
                        Id = budget.Id,
                        OrderRef = budget.OrderRef,
                        BudgetType = budget.BudgetTypeId,
                        BudgetStartDate = budget.StartDate,
                        BudgetEndDate = budget.EndDate,
                        DetailRows = new ObservableCollection<BudgetDetailViewRow>(budget.Details.OrderBy(d => d.StartDate).Select(d => new BudgetDetailViewRow
                        {
                            Id = d.Id,
                            StartDate = d.StartDate,
                            EndDate = d.EndDate,
                            Amount = d.Amount
                        }))
                    };

                    // With overlapping periods, the first one found wins. For example, with
                    // details from 1 Jan to 31 Mar and from 1 Apr to 30 Jun and a selected date of
                    // 15 Feb, the first is taken. If no period contains the date, the Detail
                    // properties keep their defaults: DateTime.MinValue and 0.
                    var detail = budget.Details.FirstOrDefault(d => d.StartDate <= date && date <= d.EndDate);
                    if (detail != null)
                    {
                        row.DetailStartDate = detail.StartDate;
                        row.DetailEndDate = detail.EndDate;
                        row.DetailAmount = detail.Amount;
                        // The hours are summed for this order and budget type over the matched
                        // period only. The predicate accepts every work plan row, and one call is
                        // made for each budget that has a matching detail.
                        row.DetailUsedAmount = db.GetSumHoursInPeriod(budget.OrderRef, budget.BudgetTypeId, detail.StartDate, detail.EndDate, wpr => true);
                    }

                    return row;
                }));
            }
        }
        #endregion

        #region <INotifyPropertyChanged>
        /// <summary>
        /// Marking the event's backing field NonSerialized keeps subscribers out of any
        /// serialization of this object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a NullReferenceException.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Each row is one budget: its overall dates, all of its detail periods, and the figures of
        /// the period that contains the selected date.
        /// </summary>
        public class BudgetViewRow : INotifyPropertyChanged
        {
            private int id;
            public int Id
            {
                get { return this.id; }
                set
                {
                    if (this.id == value)
                    {
                        return;
                    }
                    this.id = value;
                    this.OnPropertyChanged(nameof(this.Id));
                }
            }

            private int orderRef;
            public int OrderRef
            {
                get { return this.orderRef; }
                set
                {
                    if (this.orderRef == value)
                    {
                        return;
                    }
                    this.orderRef = value;
                    this.OnPropertyChanged(nameof(this.OrderRef));
                }
            }

            private int budgetType;
            public int BudgetType
            {
                get { return this.budgetType; }
                set
                {
                    if (this.budgetType == value)
                    {
                        return;
                    }
                    this.budgetType = value;
                    this.OnPropertyChanged(nameof(this.BudgetType));
                }
            }

            /// <summary>
            /// Equals boxes both DateTime values and compares them by value, so assigning an
            /// identical date raises no event.
            /// </summary>
            private DateTime budgetStartDate;
            public DateTime BudgetStartDate
            {
                get { return this.budgetStartDate; }
                set
                {
                    if (Equals(this.budgetStartDate, value))
                    {
                        return;
                    }
                    this.budgetStartDate = value;
                    this.OnPropertyChanged(nameof(this.BudgetStartDate));
                }
            }

            private DateTime budgetEndDate;
            public DateTime BudgetEndDate
            {
                get { return this.budgetEndDate; }
                set
                {
                    if (Equals(this.budgetEndDate, value))
                    {
                        return;
                    }
                    this.budgetEndDate = value;
                    this.OnPropertyChanged(nameof(this.BudgetEndDate));
                }
            }

            private DateTime detailStartDate;
            public DateTime DetailStartDate
            {
                get { return this.detailStartDate; }
                set
                {
                    if (Equals(this.detailStartDate, value))
                    {
                        return;
                    }
                    this.detailStartDate = value;
                    this.OnPropertyChanged(nameof(this.DetailStartDate));
                }
            }

            private DateTime detailEndDate;
            public DateTime DetailEndDate
            {
                get { return this.detailEndDate; }
                set
                {
                    if (Equals(this.detailEndDate, value))
                    {
                        return;
                    }
                    this.detailEndDate = value;
                    this.OnPropertyChanged(nameof(this.DetailEndDate));
                }
            }

            private decimal detailAmount;
            public decimal DetailAmount
            {
                get { return this.detailAmount; }
                set
                {
                    if (Equals(this.detailAmount, value))
                    {
                        return;
                    }
                    this.detailAmount = value;
                    this.OnPropertyChanged(nameof(this.DetailAmount));
                }
            }

            /// <summary>
            /// The sum is computed anew on every read. For detail amounts of 100 and 250 it returns
            /// 350. Only the DetailRows setter announces a change to it; adding items or changing
            /// an item's Amount raises nothing for this property. DetailRows must be non-null to
            /// read it, and Refresh always sets it.
            /// </summary>
            public decimal BudgetDetailSum
            {
                get
                {
                    return DetailRows.Select(d => d.Amount).DefaultIfEmpty(0).Sum();
                }
            }

            private decimal detailUsedAmount;
            public decimal DetailUsedAmount
            {
                get { return this.detailUsedAmount; }
                set
                {
                    if (Equals(this.detailUsedAmount, value))
                    {
                        return;
                    }
                    this.detailUsedAmount = value;
                    this.OnPropertyChanged(nameof(this.DetailUsedAmount));
                }
            }

            private ObservableCollection<BudgetDetailViewRow> detailRows;
            public ObservableCollection<BudgetDetailViewRow> DetailRows
            {
                get { return this.detailRows; }
                set
                {
                    if (Equals(this.detailRows, value))
                    {
                        return;
                    }
                    this.detailRows = value;
                    // BudgetDetailSum is derived from the collection, so replacing DetailRows
                    // announces both properties.
                    this.OnPropertyChanged(nameof(this.BudgetDetailSum));
                    this.OnPropertyChanged(nameof(this.DetailRows));
                }
            }



            #region <INotifyPropertyChanged>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            public virtual void OnPropertyChanged(string propertyName)
            {
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
        }

        /// <summary>
        /// Holds one detail period of a budget, copied from the loaded entity. The parent row uses
        /// Amount for BudgetDetailSum.
        /// </summary>
        public class BudgetDetailViewRow : INotifyPropertyChanged
        {
            private int id;
            public int Id
            {
                get { return this.id; }
                set
                {
                    if (this.id == value)
                    {
                        return;
                    }
                    this.id = value;
                    this.OnPropertyChanged(nameof(this.Id));
                }
            }

            private DateTime startDate;
            public DateTime StartDate
            {
                get { return this.startDate; }
                set
                {
                    if (Equals(this.startDate, value))
                    {
                        return;
                    }
                    this.startDate = value;
                    this.OnPropertyChanged(nameof(this.StartDate));
                }
            }

            private DateTime endDate;
            public DateTime EndDate
            {
                get { return this.endDate; }
                set
                {
                    if (Equals(this.endDate, value))
                    {
                        return;
                    }
                    this.endDate = value;
                    this.OnPropertyChanged(nameof(this.EndDate));
                }
            }

            private decimal amount;
            public decimal Amount
            {
                get { return this.amount; }
                set
                {
                    if (Equals(this.amount, value))
                    {
                        return;
                    }
                    this.amount = value;
                    this.OnPropertyChanged(nameof(this.Amount));
                }
            }



            #region <INotifyPropertyChanged>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            public virtual void OnPropertyChanged(string propertyName)
            {
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
        }
    }
}
