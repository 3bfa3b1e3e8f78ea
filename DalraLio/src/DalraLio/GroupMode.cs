/*
 * Names two grouping choices, numbered from one rather than zero.
 */
namespace DalraLio
{
    internal enum GroupMode
    {
        Order = 1,
        Employee = 2,
    }
}
