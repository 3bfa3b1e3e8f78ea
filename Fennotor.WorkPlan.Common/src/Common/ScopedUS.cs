using System;
using System.Runtime.InteropServices;

namespace Fennotor.WorkPlan.Common
{
    /// <summary>
    /// Releases the ERP session object when disposed, if it is a COM object.
    /// </summary>
    public class ScopedUS : IDisposable
    {
        private object us;

        public ScopedUS(object us)
        {
            this.us = us;
        }

        public void Dispose()
        {
            if (us != null && Marshal.IsComObject(us))
                Marshal.FinalReleaseComObject(us);
            us = null;
        }
    }
}
