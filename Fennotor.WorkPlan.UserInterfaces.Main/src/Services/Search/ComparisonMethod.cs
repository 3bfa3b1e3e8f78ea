/*
 * Comparison operators a search criterion can apply; SearchService turns each one into a SQL
 * condition.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Services.Search
{
	public enum ComparisonMethod
	{
		Equal,
		NotEqual,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual,
		Contains,
		BeginsWith
	}
}
