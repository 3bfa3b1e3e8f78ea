using System.Runtime.InteropServices;

namespace DLLReportInterop
{
    /// <summary>
    /// COM-visible so report hosts outside .NET can drive reports through this interface.
    /// </summary>
    [ComVisible(true)]
    public interface IDLLReport
    {
        /// <summary>
        /// Error message
        /// </summary>

        string m_error { get; set; }

        /// <summary>
        /// A reference to the resourcer
        /// </summary>
        object US { get; set; }

        /// <summary>
        /// Set to TRUE to terminate excel-generating
        /// </summary>
        bool TerminateNow { get; set; }

        /// <summary>
        /// Current recordset-position is EOF
        /// </summary>
        bool Eof { get; }

        /// <summary>
        /// Total number of records
        /// </summary>
        int RecordCount { get; }

        /// <summary>
        /// Initializes and Opens the datafactory - usually opens a recordset. 
        /// </summary>
        /// <param name="parameters">A string of parameters separated by |</param>
        /// <param name="pagesize">Optional page size</param>
        /// <returns>True, if ok</returns>
        bool OpenRs(string parameters, object pagesize=null);

        /// <summary>
        /// Get the field from the current recordset
        /// </summary>
        /// <param name="fieldname">Name of field</param>
        /// <param name="defaultvalue">default value if not found</param>
        /// <returns>Value of field or default</returns>
        object GetField(string fieldname, object defaultvalue=null);

        /// <summary>
        /// Move the current recordset to the first record
        /// </summary>
        void MoveFirst();

        /// <summary>
        /// Move the current recordset to the end
        /// </summary>
        void MoveLast();

        /// <summary>
        /// Move the current recordset to the next record
        /// </summary>
        void MoveNext();

        /// <summary>
        /// Move the current recordset to the previous record
        /// </summary>
        void MovePrevious();

        /// <summary>
        /// Close the current recordset
        /// </summary>
        void CloseRS();
    }
}
