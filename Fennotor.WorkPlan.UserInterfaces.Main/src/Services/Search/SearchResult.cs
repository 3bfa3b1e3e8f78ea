namespace Fennotor.WorkPlan.UserInterfaces.Main.Services.Search
{
    /// <summary>
    /// A found order or employee: Id is its number.
    /// </summary>
    public class SearchResult
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
