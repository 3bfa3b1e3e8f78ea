namespace Fennotor.WorkPlan.Data.Main
{
    /// <summary>
    /// An addition that moves hours of a deviation row to another employee.
    /// </summary>
    public class ToEmployeeViewRow : ViewRow
    {
        public int RowId { get => Get<int>(); set => Set(value); }
        public int EmployeeRef { get => Get<int>(); set => Set(value); }
        public decimal Amount { get => Get<decimal>(); set => Set(value); }
        public bool IsNew { get => Get<bool>(); set => Set(value); }
    }
}
