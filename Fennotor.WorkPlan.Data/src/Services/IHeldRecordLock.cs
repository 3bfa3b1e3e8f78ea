/*
 * A held row lock: Renew extends it and disposing releases it.
 */
using System;

namespace Fennotor.WorkPlan.Data.Services
{
    public interface IHeldRecordLock : IDisposable
    {
        bool Renew();
    }
}
