/*
 * Keeps a row cursor over a DataTable that a subclass fills through _OpenRS. OpenRs first splits
 * its parameter string on '|' into Parameters and then calls _OpenRS. After that, Eof,
 * RecordCount, GetField and the Move methods all read or shift CurrentRow against Data.Rows.
 */
using System;
using System.Data;

namespace DLLReportInterop
{
    /// <summary>
    /// Abstract implementation of IDLLReport methods
    /// </summary>
    public abstract class DLLReport : IDLLReport
    {
        protected int CurrentRow = 0;
        protected string[] Parameters;
        protected DataTable Data = new DataTable();

        public virtual string m_error { get; set; }

        public object US { get; set; }

        public virtual bool TerminateNow { get; set; }


        public virtual bool Eof
        {
            get { return CurrentRow >= Data.Rows.Count; }
        }

        public virtual int RecordCount
        {
            get { return Data.Rows.Count; }
        }

        public virtual bool OpenRs(string parameters, object pagesize=null)
        {
            if (parameters == null) parameters = "";
            // A null string becomes one empty entry, and "a||b" gives three entries with an empty
            // middle one, so each position stays fixed for _OpenRS.
            Parameters = parameters.Split('|');
            return _OpenRS();
        }

        public virtual object GetField(string fieldname, object defaultvalue=null)
        {
            try
            {
                return Data.Rows[CurrentRow][fieldname];
            }
            catch (Exception exc)
            {
                // A missing column raises ArgumentException, and a cursor before the first row or
                // past the last raises IndexOutOfRangeException; both give defaultvalue, while any
                // other exception propagates.
                if (exc is ArgumentException || exc is IndexOutOfRangeException) return defaultvalue;
                throw;
            }
        }

        public virtual void MoveFirst()
        {
            CurrentRow = 0;
        }

        public virtual void MoveLast()
        {
            CurrentRow = Data.Rows.Count;
        }

        public virtual void MoveNext()
        {
            ++CurrentRow;
        }

        public virtual void MovePrevious()
        {
            --CurrentRow;
        }

        public virtual void CloseRS()
        {
        }

        protected abstract bool _OpenRS();
    }
}
