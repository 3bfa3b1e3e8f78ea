/*
 * Holds read, write and delete permissions returned by access checks.
 */
namespace Fennotor.WorkPlan.Security
{
    public struct AccessInfo
    {
        public bool CanRead { get; set; }
        public bool CanWrite { get; set; }
        public bool CanDelete { get; set; }
    }
}
