/*
 * Abstracts making a T behind a single Create method.
 */
namespace Fennotor.WorkPlan
{
    public interface IFactory<T>
    {
        T Create();
    }
}
