namespace Fennotor.WorkPlan.Controls
{
    /// <summary>
    /// One lookup result, filled by Dapper from the [Key] and Description columns.
    /// </summary>
    public class IntelliCompleteItem
    {
        public int Key { get; set; }
        public string Description { get; set; }
    }
}
