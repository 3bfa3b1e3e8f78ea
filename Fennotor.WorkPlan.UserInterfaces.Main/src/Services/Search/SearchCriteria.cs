namespace Fennotor.WorkPlan.UserInterfaces.Main.Services.Search
{
    /// <summary>
    /// One search field: Name is the key SearchService knows, Description the text shown.
    /// </summary>
    public class SearchCriteria
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public ComparisonMethod ComparisonMethod { get; set; }
        public string SearchText { get; set; }
    }
}
