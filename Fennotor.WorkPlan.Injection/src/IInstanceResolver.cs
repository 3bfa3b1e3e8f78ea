/*
 * Contract for supplying an object for a requested type.
 */
using System;

namespace Fennotor.WorkPlan.Injection
{
    public interface IInstanceResolver
    {
        object GetInstance(Type type);
    }
}
