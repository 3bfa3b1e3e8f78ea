/*
 * Pairs a ParseStatus with the import object the script filled, so a caller gets both the outcome
 * and any collected work plans.
 */
namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public class WorkPlanParseResult
    {
        public ParseStatus Status { get; private set; }

        public WorkPlanImportObject ImportObject { get; private set; }

        public WorkPlanParseResult(ParseStatus status, WorkPlanImportObject importObject)
        {
            Status = status;
            ImportObject = importObject;
        }
    }
}
