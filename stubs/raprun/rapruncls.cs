// Stands in for the ERP's report runner, the COM class raprun.rapruncls (found by its ProgID once
// registered with regasm): no ERP reports exist here, so ActivateModal shows a modal box naming the
// module whose reports the ERP would list.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace raprun
{
    [ComVisible(true), ProgId("raprun.rapruncls"), Guid("2063DB40-FCCB-4626-8533-4A0B91EC4E00")]
    public class rapruncls
    {
        /// <summary>
        /// The ERP session object the reports run in.
        /// </summary>
        public object us { get; set; }

        public void ActivateModal(object owner, int moduleId)
        {
            if (us == null)
                throw new InvalidOperationException("us is not set.");
            MessageBox.Show("Report browser of module " + moduleId + ".", "raprun", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
