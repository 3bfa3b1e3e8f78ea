using System;
using System.Linq;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;

namespace Fennotor.WorkPlan.Data.Main
{
    /// <summary>
    /// One work plan in the week grid, with a cell per day from Monday (Days[0], column Day0) to
    /// Sunday (Days[6], column Day6).
    /// </summary>
    public class WeekViewRow : ViewRow
    {
        public WeekViewRow()
        {
            Days = Enumerable.Range(0, 7).Select(i => new WeekViewDay(this, i)).ToArray();
        }

        public WeekViewDay[] Days { get; }

        public decimal MonthFactor { get => Get<decimal>(); set => Set(value); }
        public decimal HoursPerMonth { get => Get<decimal>(); set => Set(value); }
        public int Type { get => Get<int>(); set => Set(value); }
        public int WorkPlanRef { get => Get<int>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public int OrderRef { get => Get<int>(); set => Set(value); }
        public int EmployeeRef { get => Get<int>(); set => Set(value); }
        public int CustomerRef { get => Get<int>(); set => Set(value); }
        public int HourActivityRef { get => Get<int>(); set => Set(value); }
        public int Dim1 { get => Get<int>(); set => Set(value); }
        public int Dim2 { get => Get<int>(); set => Set(value); }
        public int Dim3 { get => Get<int>(); set => Set(value); }
        public int Dim4 { get => Get<int>(); set => Set(value); }
        public int Dim5 { get => Get<int>(); set => Set(value); }
        public int Dim6 { get => Get<int>(); set => Set(value); }
        public int Dim7 { get => Get<int>(); set => Set(value); }
        public int Dim8 { get => Get<int>(); set => Set(value); }
        public int Dim9 { get => Get<int>(); set => Set(value); }
        public int Dim10 { get => Get<int>(); set => Set(value); }
        public string Reference { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// A row added in the grid that is not stored yet.
        /// </summary>
        public bool IsNew { get => Get<bool>(); set => Set(value); }

        /// <summary>
        /// Some day of the week shown has been transferred and is locked.
        /// </summary>
        public bool HasFinalizedRows => Days.Any(day => day.IsFinalized);

        public decimal Day0 { get => Days[0].Amount; set => Days[0].Amount = value; }
        public decimal Day1 { get => Days[1].Amount; set => Days[1].Amount = value; }
        public decimal Day2 { get => Days[2].Amount; set => Days[2].Amount = value; }
        public decimal Day3 { get => Days[3].Amount; set => Days[3].Amount = value; }
        public decimal Day4 { get => Days[4].Amount; set => Days[4].Amount = value; }
        public decimal Day5 { get => Days[5].Amount; set => Days[5].Amount = value; }
        public decimal Day6 { get => Days[6].Amount; set => Days[6].Amount = value; }

        public decimal PerWeek => Days.Sum(day => day.Amount);
        public decimal PerMonth => PerWeek * MonthFactor;

        /// <summary>
        /// The share of a full position, 1 for HoursPerMonth hours a month.
        /// </summary>
        public decimal PercentPosition => HoursPerMonth == 0 ? 0 : PerMonth / HoursPerMonth;

        /// <summary>
        /// Accepting the row's changes accepts its days' changes too.
        /// </summary>
        public override bool IsChanged
        {
            get { return base.IsChanged; }
            set
            {
                base.IsChanged = value;
                if (!value)
                    Days.AcceptChanges();
            }
        }

        private void OnDayChanged(int index)
        {
            IsChanged = true;
            OnPropertyChanged("Day" + index);
            OnPropertyChanged(nameof(PerWeek));
            OnPropertyChanged(nameof(PerMonth));
            OnPropertyChanged(nameof(PercentPosition));
        }

        public class WeekViewDay : IIsChanged
        {
            private readonly WeekViewRow row;
            private readonly int index;
            private decimal amount;

            internal WeekViewDay(WeekViewRow row, int index)
            {
                this.row = row;
                this.index = index;
            }

            /// <summary>
            /// 0 when the plan has no row on this day.
            /// </summary>
            public int RowId { get; set; }
            public int Status { get; set; }
            public bool IsFinalized { get; set; }
            public DateTime Date { get; set; }
            public bool IsChanged { get; set; }

            /// <summary>
            /// A rule row's day whose amount was changed away from the rule's.
            /// </summary>
            public bool IsDeviation => Status == (int)WorkPlanStatus.Deviation;

            public decimal Amount
            {
                get { return amount; }
                set
                {
                    if (amount == value)
                        return;

                    amount = value;
                    IsChanged = true;
                    row.OnDayChanged(index);
                }
            }
        }
    }
}
