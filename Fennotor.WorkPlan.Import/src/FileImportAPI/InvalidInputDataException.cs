using Fennotor.WorkPlan.Import.Exceptions;

namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    /// <summary>
    /// Raised by a parse script when the input file holds data it cannot read.
    /// </summary>
    public class InvalidInputDataException : WorkPlanImportException
    {
        public InvalidInputDataException(string message)
            : base(message)
        {
        }
    }
}
