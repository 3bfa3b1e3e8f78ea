/*
 * Builds an Excel report of planned work hours and order budgets. Three SQL queries share one set
 * of date, employee, order, project, department and Dimension3 parameters, and their results fill
 * three object arrays that are written in one block each onto the first three sheets of an
 * existing workbook. _OpenRS drives the run: it reads the parameters, runs the queries on a
 * connection held in a field, sizes the arrays, writes their header rows, fills them, closes the
 * connection, and then opens Excel and pastes. Each hour row also gets its own budget lookup on
 * the still-open connection, and the hour rows are filtered by date into a second array just
 * before pasting. The row counters and arrays are instance state shared by these steps, and the
 * fill, header and paste helpers catch their own errors and show them in a message box, so the run
 * carries on with whatever was filled.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.Connections.USInterop;
using Fennotor.Connections.UserConnectionsInterop;
using Fennotor.Interop.UniV3.UserConnections;
using Excel = Microsoft.Office.Interop.Excel;

namespace DalraLio
{
	[System.Runtime.InteropServices.Guid("B781469B-15F8-4886-854A-611A6399109F")]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class ExcelPivotRowData : DLLReportInterop.DLLReport
    {
        #region Variables
        /// <summary>
        /// Created in _OpenRS and closed there once the arrays are filled.
        /// FillDataArrayFromDataTable runs its per-row budget queries on it, so it must still be
        /// open when that method runs.
        /// </summary>
        private Fennotor.Interop.UniV3.UserConnections.IUniClientConnection Connection;
        private Excel.Application App = null;
        private Excel.Workbook WB = null;
        private Excel.Worksheet WS = null;
        /// <summary>
        /// Second sheet, which receives DataArrayBudget.
        /// </summary>
        private Excel.Worksheet WS2 = null;
        /// <summary>
        /// Third sheet, which receives DataArrayBudget2.
        /// </summary>
        private Excel.Worksheet WS3 = null;

        /// <summary>
        /// Used in two ways. Loops take it as the last hour-column index (0 to 27, so the arrays
        /// are 28 wide), while the sheet range takes it as a column count (27 columns, array
        /// columns 0 to 26). Array columns 26 and 27 are never filled.
        /// </summary>
        private const int conf_WorkPlanDataArrCol = 27;
        /// <summary>
        /// Width of the budget array and of its sheet range. Only columns 0 to 12 are filled, so
        /// column 13 stays null and is written as a blank column.
        /// </summary>
        private const int conf_WorkBudgetDataArrCol = 14;
        /// <summary>
        /// Width of the second budget array and of its sheet range. All 18 columns, 0 to 17, are
        /// filled.
        /// </summary>
        private const int conf_WorkBudget2DataArrCol = 18;

        /// <summary>
        /// Row 0 holds the headers and rows from 1 hold every hour row returned, before any date
        /// filtering. The last row is a spare that CleanWrongDates reads as null.
        /// </summary>
        private object[,] DataArray = null;
        /// <summary>
        /// Same shape as DataArray. It holds the header row plus only the rows that pass the date
        /// check, packed from row 1 upward, and it is this array, not DataArray, that is written to
        /// the first sheet.
        /// </summary>
        private object[,] DataArray2 = null;
        private object[,] DataArrayBudget = null;
        private object[,] DataArrayBudget2 = null;
        /// <summary>
        /// Number of hour rows filled so far, which is also the index of the last filled row. It
        /// sets the height of the sheet range and the bound of the CleanWrongDates loop.
        /// </summary>
        private int currRow = 0;
        /// <summary>
        /// Number of filled budget rows. The sheet range is this count plus one header row high.
        /// </summary>
        private int currRowBudget = 0;
        /// <summary>
        /// Number of filled rows in the second budget array, used the same way as currRowBudget.
        /// </summary>
        private int currRowBudget2 = 0;

        private bool b_HeaderSet;

        //Parametre
        private string XlsDocPath = "";
        /// <summary>
        /// The range bounds are kept as text and turned into numbers only when the query arguments
        /// are built.
        /// </summary>
        private string EmployeeFrom = "";
        private string EmployeeTo = "";
        private string OrderFrom = "";
        private string OrderTo = "";
        private string ProjectFrom = "";
        private string ProjectTo = "";
        private string DepartmentFrom = "";
        private string DepartmentTo = "";
        private DateTime DateFrom;
        private DateTime DateTo;
        private string Dimension3 = "";
        /// <summary>
        /// Copies of the dates that CheckIfCurrentDateIsInEnterredByUserRange compares each hour
        /// row's date against.
        /// </summary>
        private DateTime DateFromReal;
        private DateTime DateToReal;
        #endregion

        #region Report
        // The source queries take @1-@2 the dates and @3-@10 the employee, order, project (Dim1)
        // and department (Dim2) ranges in pairs; @11 is Dimension3 (0 = any).
        private static readonly string HoursSql = "SELECT wp.OrderRef AS Ordre, DATEPART(ISO_WEEK, r.Date) AS Uke, CONVERT(varchar(10), r.Date, 104) AS Dato, wp.Type, wp.Description AS Beskrivelse, wp.EmployeeRef AS Ansatt, wp.HourActivityRef AS Timeart, "
            + string.Concat(Enumerable.Range(1, 10).Select(i => $"wp.Dim{i}, (SELECT Navn FROM y..Dimensjon WHERE DimType = {i} AND DimTall = wp.Dim{i}) AS Dim{i}Name, "))
            + "DATENAME(WEEKDAY, r.Date) AS Ukedag, r.Amount AS Antall, CONVERT(varchar(5), r.FromTime, 108) AS Fra, CONVERT(varchar(5), r.ToTime, 108) AS Til, YEAR(r.Date) AS Ar, MONTH(r.Date) AS Maned, wp.OrderRef, wp.HourActivityRef "
            + "FROM t.[WorkPlan].[Rows] AS r JOIN t.[WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef "
            + "WHERE r.Date BETWEEN @1 AND @2 AND wp.EmployeeRef BETWEEN @3 AND @4 AND wp.OrderRef BETWEEN @5 AND @6 AND wp.Dim1 BETWEEN @7 AND @8 AND wp.Dim2 BETWEEN @9 AND @10 AND (@11 = 0 OR wp.Dim3 = @11) "
            + "ORDER BY r.Date;";

        /// <summary>
        /// One row per budget period (detail) of the orders in range that overlaps the dates.
        /// </summary>
        private const string BudgetJoinSql = " FROM t.[WorkPlan].[OrderBudgetDetails] AS obd JOIN t.[WorkPlan].[OrderBudgets] AS ob ON ob.Id = obd.OrderBudgetId "
            + "LEFT JOIN t.[WorkPlan].[OrderBudgetTypes] AS obt ON obt.Id = ob.BudgetTypeId JOIN c..ORDRE AS o ON o.Ordrenr = ob.OrderRef";
        private const string BudgetWhereSql = " WHERE obd.StartDate <= @2 AND obd.EndDate >= @1 AND ob.OrderRef BETWEEN @5 AND @6 AND ISNULL(o.dim1, 0) BETWEEN @7 AND @8 "
            + "AND ISNULL(o.dim2, 0) BETWEEN @9 AND @10 AND (@11 = 0 OR o.dim3 = @11) ORDER BY ob.OrderRef, obd.StartDate;";

        /// <summary>
        /// One row per budget detail. Year, month and ISO week come from the period's start date,
        /// and the dates are returned as dd.mm.yyyy text. DatoDifferanse is end minus start without
        /// adding 1, so a period that starts and ends on the same day gives 0.
        /// </summary>
        private const string BudgetSql = "SELECT o.dim1 AS ProsjektNo, ob.OrderRef AS OrderNo, o.dim3 AS AnsvarligNr, (SELECT Navn FROM y..Dimensjon WHERE DimType = 3 AND DimTall = o.dim3) AS AnsvarligNavn, "
            + "obd.Amount, ob.BudgetTypeId AS BudgetTypeRef, obt.Name AS BudgetTypeName, YEAR(obd.StartDate) AS BudgetYear, MONTH(obd.StartDate) AS BudgetMonth, DATEPART(ISO_WEEK, obd.StartDate) AS BudgetWeek, "
            + "DATEDIFF(DAY, obd.StartDate, obd.EndDate) AS DatoDifferanse, CONVERT(varchar(10), obd.StartDate, 104) AS FromDate, CONVERT(varchar(10), obd.EndDate, 104) AS ToDate"
            + BudgetJoinSql + BudgetWhereSql;

        /// <summary>
        /// The period's budget is its amount prorated by days to the part inside the dates. Its use
        /// is the plan hours of the order in that part whose hour activity counts on the budget
        /// type, matched as the hour rows' budget lookup does.
        /// </summary>
        private const string Budget2Sql = "SELECT ob.OrderRef AS OrdreNr, o.Kundenr AS KundeNr, o.Kommentarer AS Ordrekommentar, o.dim1 AS ProsjektNr, o.dim2 AS AvdelingsNr, o.dim3 AS AnsvarligNr, "
            + "ob.BudgetTypeId AS BudsjettypeNr, obt.Name AS BudsjettypeNavn, ob.StartDate AS BudsjettStart, ob.EndDate AS BudsjettSlutt, "
            + "(SELECT SUM(obd1.Amount) FROM t.[WorkPlan].[OrderBudgetDetails] AS obd1 WHERE obd1.OrderBudgetId = ob.Id) AS BudsjettRamme, "
            + "obd.Amount AS PeriodisertAntall, obd.StartDate AS PeriodeStart, obd.EndDate AS PeriodeSlutt, p.Budget AS BudsjettiPeriode, p.Used AS ForbrukiPeriode, "
            + "CASE WHEN p.Used > p.Budget THEN p.Used - p.Budget ELSE 0 END AS TimerUtenforBudsjett, p.Budget - p.Used AS DB"
            + BudgetJoinSql
            + " CROSS APPLY (SELECT CASE WHEN obd.StartDate > @1 THEN obd.StartDate ELSE @1 END AS Fra, CASE WHEN obd.EndDate < @2 THEN obd.EndDate ELSE @2 END AS Til) AS d"
            + " CROSS APPLY (SELECT obd.Amount * (DATEDIFF(DAY, d.Fra, d.Til) + 1) / (DATEDIFF(DAY, obd.StartDate, obd.EndDate) + 1) AS Budget, "
            + "ISNULL((SELECT SUM(r.Amount) FROM t.[WorkPlan].[Rows] AS r JOIN t.[WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef WHERE wp.OrderRef = ob.OrderRef AND r.Date BETWEEN d.Fra AND d.Til "
            + "AND wp.HourActivityRef IN (SELECT ActivityID FROM t..Activities WHERE BudgetType = ob.BudgetTypeId)), 0) AS Used) AS p"
            + BudgetWhereSql;

        /// <summary>
        /// Parameters by position: 0 the workbook path, 1-8 employee, order, project and department
        /// from-to, 9-10 the dates and 11 Dimension3. The rows go onto the workbook's first three
        /// sheets, and Excel is left open for the user. As in OverviewPerWeek the workbook is the
        /// result, so the record set stays empty and false is returned.
        /// </summary>
        protected override bool _OpenRS()
        {
            // Parameters are read by fixed position, as laid out in the summary above.
            XlsDocPath = Parameters[0];
            EmployeeFrom = Parameters[1];
            EmployeeTo = Parameters[2];
            OrderFrom = Parameters[3];
            OrderTo = Parameters[4];
            ProjectFrom = Parameters[5];
            ProjectTo = Parameters[6];
            DepartmentFrom = Parameters[7];
            DepartmentTo = Parameters[8];
            DateFrom = Parameters[9].To<DateTime>();
            DateTo = Parameters[10].To<DateTime>();
            Dimension3 = Parameters[11];
            // The Real copies keep the user's range for the row filter applied later to the hour
            // rows, independent of the values passed to SQL.
            DateFromReal = DateFrom;
            DateToReal = DateTo;

            // An empty bound leaves that end of the range open.
            var args = new object[] { DateFrom, DateTo, EmployeeFrom.TryTo(0), EmployeeTo.TryTo(int.MaxValue), OrderFrom.TryTo(0), OrderTo.TryTo(int.MaxValue),
                ProjectFrom.TryTo(0), ProjectTo.TryTo(int.MaxValue), DepartmentFrom.TryTo(0), DepartmentTo.TryTo(int.MaxValue), Dimension3.TryTo(0) };

            // The connection is stored in a field rather than a local because
            // FillDataArrayFromDataTable issues its own queries on it.
            Connection = new USUniConnectionInfo(US).CreateUniClientConnection();
            // The fill methods catch their own exceptions, so the finally block closes the
            // connection after them. A failing query here also reaches the finally block.
            try
            {
                // Hour rows come back ordered by date, one per work plan row, and become DataArray
                // rows 1 to n in that order.
                DataTable hours = Connection.ExecuteDataTable(HoursSql, args);
                DataTable budgets = Connection.ExecuteDataTable(BudgetSql, args);
                // Each row's budget is prorated by days. For example, a 31-day period with Amount
                // 31, of which 11 days fall inside the range, gives 31 * 11 / 31 = 11. If 14
                // matching hours are planned in those 11 days, TimerUtenforBudsjett is 3 and DB is
                // -3.
                DataTable budgets2 = Connection.ExecuteDataTable(Budget2Sql, args);

                // The hour arrays get the spare row CleanWrongDates reads and the 28 columns
                // AddHeader2 copies.
                DataArray = new object[hours.Rows.Count + 2, conf_WorkPlanDataArrCol + 1];
                // DataArray2 needs the same shape as DataArray because CleanWrongDates copies
                // whole rows from one to the other.
                DataArray2 = new object[hours.Rows.Count + 2, conf_WorkPlanDataArrCol + 1];
                // The budget arrays get one header row plus one row per record and no spare row,
                // because nothing reads past their last row.
                DataArrayBudget = new object[budgets.Rows.Count + 1, conf_WorkBudgetDataArrCol];
                DataArrayBudget2 = new object[budgets2.Rows.Count + 1, conf_WorkBudget2DataArrCol];

                // This must follow the allocations above. It writes only row 0, and the fill
                // methods begin at row 1 because they increment their counter before writing.
                AddHeader2();
                // This must run before the connection is closed in the finally block, since it
                // queries budgets row by row.
                FillDataArrayFromDataTable(hours);
                FillBudgetDataArrayFromDataTable(budgets);
                FillBudget2DataArrayFromDataTable(budgets2);
            }
            finally
            {
                ((IInstanceConnection)Connection).Close();
            }

            // Creates the COM object registered under this class id and uses it as
            // Excel.Application.
            App = (Excel.Application) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            try
            {
                // The workbook at parameter 0 is opened in place. Sheet indexes start at 1, and
                // the workbook needs at least three sheets.
                WB = App.Workbooks.Open(XlsDocPath);
                WS = (Excel.Worksheet) WB.Worksheets[1];
                WS2 = (Excel.Worksheet) WB.Worksheets[2];
                WS3 = (Excel.Worksheet) WB.Worksheets[3];
                // PasteDataToXls shows its own errors and does not rethrow them.
                PasteDataToXls();
            }
            finally
            {
                // Excel is made visible even if opening or pasting failed. The release drops only
                // this process's wrapper around App, and the visible Excel instance stays open for
                // the user.
                App.Visible = true;
                Marshal.FinalReleaseComObject(App);
            }

            return false;
        }
        #endregion

        #region helpers
        /// <summary>
        /// The standard "m" specifier maps to MonthDayPattern, so replacing that pattern with
        /// "dd.MM.yyyy" makes the day, month and year come out separated by dots.
        /// </summary>
        private string DateTime2String(DateTime inDateTime)
        {
            DateTime thedateAsDate = System.DateTime.Now;
            DateTimeFormatInfo df = new DateTimeFormatInfo();
            df.MonthDayPattern = "dd.MM.yyyy";
            string thedate = inDateTime.ToString("m", df);
            return thedate;
        }

        /// <summary>
        /// Fills DataArray from the hour rows as trimmed text. Each row with a usable order,
        /// activity and date then gets the budget that covers its date in columns 23 to 25. If an
        /// exception occurs, filling stops; the rows written so far are kept and counted in
        /// currRow.
        /// </summary>
        private void FillDataArrayFromDataTable(DataTable dt)
        {
            try
            {
                if (dt != null)
                {

                    if (dt.Rows.Count > 0)
                    {

                        DataTable dtBudget = null;

                        foreach (DataRow dr in dt.Rows)
                        {
                            // The counter is incremented before writing, so the first record lands
                            // in row 1 below the headers, and currRow ends equal to the number of
                            // records filled.
                            ++currRow;
                            DataArray[currRow, 0] = dr["Ordre"].ToString().Trim();
                            DataArray[currRow, 1] = dr["Uke"].ToString().Trim();
                            DataArray[currRow, 2] = dr["Dato"].ToString().Trim();
                            DataArray[currRow, 3] = dr["Type"].ToString().Trim();
                            DataArray[currRow, 4] = dr["Beskrivelse"].ToString().Trim();
                            DataArray[currRow, 5] = dr["Ansatt"].ToString().Trim();
                            DataArray[currRow, 6] = dr["Timeart"].ToString().Trim();

                            // Dimensions 1 to 10 fill columns 7 to 16 as "number name", for
                            // example Dim1 12 with name Sales gives "12 Sales". Only the exact
                            // text "0" counts as no dimension and leaves the cell empty.
                            if (dr["Dim1"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 7] = dr["Dim1"].ToString().Trim() + " " + dr["Dim1Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 7] = "";
                            }

                            if (dr["Dim2"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 8] = dr["Dim2"].ToString().Trim() + " " + dr["Dim2Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 8] = "";
                            }

                            if (dr["Dim3"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 9] = dr["Dim3"].ToString().Trim() + " " + dr["Dim3Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 9] = "";
                            }

                            if (dr["Dim4"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 10] = dr["Dim4"].ToString().Trim() + " " + dr["Dim4Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 10] = "";
                            }

                            if (dr["Dim5"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 11] = dr["Dim5"].ToString().Trim() + " " + dr["Dim5Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 11] = "";
                            }

                            if (dr["Dim6"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 12] = dr["Dim6"].ToString().Trim() + " " + dr["Dim6Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 12] = "";
                            }

                            if (dr["Dim7"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 13] = dr["Dim7"].ToString().Trim() + " " + dr["Dim7Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 13] = "";
                            }

                            if (dr["Dim8"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 14] = dr["Dim8"].ToString().Trim() + " " + dr["Dim8Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 14] = "";
                            }

                            if (dr["Dim9"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 15] = dr["Dim9"].ToString().Trim() + " " + dr["Dim9Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 15] = "";
                            }

                            if (dr["Dim10"].ToString().Trim() != "0")
                            {
                                DataArray[currRow, 16] = dr["Dim10"].ToString().Trim() + " " + dr["Dim10Name"].ToString().Trim();
                            }
                            else
                            {
                                DataArray[currRow, 16] = "";
                            }

                            DataArray[currRow, 17] = dr["Ukedag"].ToString().Trim();
                            // Column 18 is Antall. A comma is
                            // turned into a dot, so "7,5" becomes "7.5".
                            DataArray[currRow, 18] = dr["Antall"].ToString().Trim().Replace(",", ".");
                            // Fra and Til arrive as hh:mm text, cut to five characters by the
                            // query.
                            DataArray[currRow, 19] = dr["Fra"].ToString().Trim();
                            DataArray[currRow, 20] = dr["Til"].ToString().Trim();
                            DataArray[currRow, 21] = dr["Ar"].ToString().Trim();
                            DataArray[currRow, 22] = dr["Maned"].ToString().Trim();

                            // These stay 0 unless both references parse, and the lookup below runs
                            // only when both are non-empty, non-zero and parse as long and the row
                            // has a date. Otherwise columns 23 to 25 stay null.
                            long orderRef = 0;
                            long hourActivityRef = 0;
                            if (dr["OrderRef"].ToString().Trim() != "" && dr["OrderRef"].ToString().Trim() != "0" && DataArray[currRow, 2].To<string>() != "" && dr["HourActivityRef"].ToString().Trim() != "0" && dr["HourActivityRef"].ToString().Trim() != ""
                                && long.TryParse(dr["OrderRef"].ToString().Trim(), out orderRef) && long.TryParse(dr["HourActivityRef"].ToString().Trim(), out hourActivityRef))
                            {
                                string sqlBudget = "";
                                // The Dato text is dd.mm.yyyy. Setting the date format to dmy
                                // makes the CAST below read it day first.
                                sqlBudget += "set dateformat dmy;";
                                sqlBudget += "select Top 1 Cast(obt.ID as varchar(255)) + ' - ' + ISNULL(obt.Name,'') as BudgetType";
                                sqlBudget += ",CONVERT(varchar(10), ob.StartDate, 104) + ' - ' + CONVERT(varchar(10), ob.EndDate, 104) as BudgetPeriode";
                                // BudgetAntall is the total of all details of the budget, not just
                                // those in the report range, formatted with two decimals.
                                sqlBudget += ",cast(cast(isnull((SELECT SUM(obd1.Amount) FROM t.[WorkPlan].[OrderBudgetDetails] AS obd1 WHERE obd1.OrderBudgetId = ob.Id),0) AS decimal (10,2)) AS varchar (20)) AS BudgetAntall ";
                                sqlBudget += "from t.[WorkPlan].[OrderBudgets] AS ob ";
                                sqlBudget += "left join t.[WorkPlan].[OrderBudgetTypes] AS obt on obt.Id = ob.BudgetTypeId ";
                                // The order number is written from the parsed long in invariant
                                // culture, so only digits and an optional minus sign reach the SQL
                                // text.
                                sqlBudget += "where ob.OrderRef = " + orderRef.ToString(CultureInfo.InvariantCulture) + " ";
                                // Single quotes in the date text are doubled so the literal stays
                                // closed.
                                sqlBudget += "and (CAST('" + DataArray[currRow, 2].To<string>().Replace("'", "''") + "' as DateTime) between ob.StartDate and ob.EndDate) ";
                                // The budget type is matched through the activity's BudgetType.
                                // Only one matching budget is taken for each hour row.
                                sqlBudget += "and ob.BudgetTypeId in (select BudgetType from  t..Activities where ActivityId = " + hourActivityRef.ToString(CultureInfo.InvariantCulture) + ");";

                                // One query runs per qualifying hour row, so the number of
                                // database round trips grows with the number of hour rows.
                                dtBudget = Connection.ExecuteDataTable(sqlBudget);

                                if (dtBudget != null)
                                {
                                    if (dtBudget.Rows.Count > 0)
                                    {
                                        // A database null is DBNull rather than null, so it passes
                                        // these checks and ToString turns it into an empty string.
                                        if (dtBudget.Rows[0]["BudgetType"] != null)
                                        {
                                            DataArray[currRow, 23] = dtBudget.Rows[0]["BudgetType"].ToString();
                                        }

                                        if (dtBudget.Rows[0]["BudgetPeriode"] != null)
                                        {
                                            DataArray[currRow, 24] = dtBudget.Rows[0]["BudgetPeriode"].ToString();
                                        }

                                        if (dtBudget.Rows[0]["BudgetAntall"] != null)
                                        {
                                            DataArray[currRow, 25] = dtBudget.Rows[0]["BudgetAntall"].ToString().Replace(",", ".");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Because the counter is incremented before a row is written, a row that failed
                // midway is still counted and is pasted with whatever columns it got.
                MessageBox.Show("FillDataArrayFromDataTable ERROR: " + ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies the budget rows into DataArrayBudget as trimmed text, from row 1 onward, in the
        /// query's order by order and period start. Column 13 is never written.
        /// </summary>
        private void FillBudgetDataArrayFromDataTable(DataTable dt)
        {
            try
            {
                if (dt != null)
                {

                    if (dt.Rows.Count > 0)
                    {

                        foreach (DataRow dr in dt.Rows)
                        {
                            ++currRowBudget;
                            DataArrayBudget[currRowBudget, 0] = dr["ProsjektNo"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 1] = dr["OrderNo"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 2] = dr["AnsvarligNr"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 3] = dr["AnsvarligNavn"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 4] = dr["Amount"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 5] = dr["BudgetTypeRef"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 6] = dr["BudgetTypeName"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 7] = dr["BudgetYear"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 8] = dr["BudgetMonth"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 9] = dr["BudgetWeek"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 10] = dr["DatoDifferanse"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 11] = dr["FromDate"].ToString().Trim();
                            DataArrayBudget[currRowBudget, 12] = dr["ToDate"].ToString().Trim();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("FillBudgetDataArrayFromDataTable ERROR: " + ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Unlike the two other fill methods, this one stores the raw field values rather than
        /// trimmed text, so numbers and dates reach the third sheet as typed values.
        /// </summary>
        private void FillBudget2DataArrayFromDataTable(DataTable dt)
        {
            try
            {
                if (dt != null)
                {

                    if (dt.Rows.Count > 0)
                    {

                        foreach (DataRow dr in dt.Rows)
                        {
                            ++currRowBudget2;
                            DataArrayBudget2[currRowBudget2, 0] = dr["OrdreNr"];
                            DataArrayBudget2[currRowBudget2, 1] = dr["KundeNr"];
                            DataArrayBudget2[currRowBudget2, 2] = dr["Ordrekommentar"];
                            DataArrayBudget2[currRowBudget2, 3] = dr["ProsjektNr"];
                            DataArrayBudget2[currRowBudget2, 4] = dr["AvdelingsNr"];
                            DataArrayBudget2[currRowBudget2, 5] = dr["AnsvarligNr"];
                            DataArrayBudget2[currRowBudget2, 6] = dr["BudsjettypeNr"];
                            DataArrayBudget2[currRowBudget2, 7] = dr["BudsjettypeNavn"];
                            DataArrayBudget2[currRowBudget2, 8] = dr["BudsjettStart"];
                            DataArrayBudget2[currRowBudget2, 9] = dr["BudsjettSlutt"];
                            DataArrayBudget2[currRowBudget2, 10] = dr["BudsjettRamme"];
                            DataArrayBudget2[currRowBudget2, 11] = dr["PeriodisertAntall"];
                            DataArrayBudget2[currRowBudget2, 12] = dr["PeriodeStart"];
                            DataArrayBudget2[currRowBudget2, 13] = dr["PeriodeSlutt"];
                            DataArrayBudget2[currRowBudget2, 14] = dr["BudsjettiPeriode"];
                            DataArrayBudget2[currRowBudget2, 15] = dr["ForbrukiPeriode"];
                            DataArrayBudget2[currRowBudget2, 16] = dr["TimerUtenforBudsjett"];
                            DataArrayBudget2[currRowBudget2, 17] = dr["DB"];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("FillBudget2DataArrayFromDataTable ERROR: " + ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes the header texts into row 0 of the three arrays and copies the hour headers into
        /// DataArray2, whose row 0 is never touched by CleanWrongDates. The position text only
        /// records, for the error message, how far the method got.
        /// </summary>
        private void AddHeader2()
        {
            string position = "1";
            try
            {
                // Hour headers cover columns 0 to 25. Columns 26 and 27 have no header and stay
                // null.
                DataArray[0, 0] = "Ordre";
                DataArray[0, 1] = "Uke";
                DataArray[0, 2] = "Date";
                DataArray[0, 3] = "Type";
                DataArray[0, 4] = "Beskrivelse";
                DataArray[0, 5] = "Ansatt";
                DataArray[0, 6] = "Timeart";
                DataArray[0, 7] = "Prosjekt";
                DataArray[0, 8] = "Avdeling";
                DataArray[0, 9] = "Ansvar";
                DataArray[0, 10] = "Område";
                DataArray[0, 11] = "Dim5";
                DataArray[0, 12] = "Dim6";
                DataArray[0, 13] = "Dim7";
                DataArray[0, 14] = "Dim8";
                DataArray[0, 15] = "Dim9";
                DataArray[0, 16] = "Dim10";
                DataArray[0, 17] = "Ukedag";
                DataArray[0, 18] = "Antall";
                DataArray[0, 19] = "Fra";
                DataArray[0, 20] = "Til";
                DataArray[0, 21] = "År";
                DataArray[0, 22] = "Måned";
                DataArray[0, 23] = "Budsjett-type";
                DataArray[0, 24] = "Budsjett-periode";
                DataArray[0, 25] = "Budsjett-antall";

                DataArrayBudget[0, 0] = "ProsjektNo";
                DataArrayBudget[0, 1] = "OrderNo";
                DataArrayBudget[0, 2] = "AnsvarligNr";
                DataArrayBudget[0, 3] = "AnsvarligNavn";
                DataArrayBudget[0, 4] = "Antall";
                DataArrayBudget[0, 5] = "BudgetTypenRef";
                DataArrayBudget[0, 6] = "BudgetTypenNavn";
                DataArrayBudget[0, 7] = "BudgetÅr";
                DataArrayBudget[0, 8] = "BudgetMåneda";
                DataArrayBudget[0, 9] = "BudgetUke";
                DataArrayBudget[0, 10] = "DatoDifferanse";
                DataArrayBudget[0, 11] = "FraDato";
                DataArrayBudget[0, 12] = "TilDato";

                DataArrayBudget2[0, 0] = "OrdreNo";
                DataArrayBudget2[0, 1] = "KundeNo";
                DataArrayBudget2[0, 2] = "Ordrekommentar";
                DataArrayBudget2[0, 3] = "ProsjektNo";
                DataArrayBudget2[0, 4] = "AvdelingNo";
                DataArrayBudget2[0, 5] = "AnsvarligNo";
                DataArrayBudget2[0, 6] = "BudsjettypeNo";
                DataArrayBudget2[0, 7] = "Budsjettype";
                DataArrayBudget2[0, 8] = "Budsjett-start";
                DataArrayBudget2[0, 9] = "Budsjett-slutt";
                DataArrayBudget2[0, 10] = "Budsjettramme";
                DataArrayBudget2[0, 11] = "Periodisert-antall";
                DataArrayBudget2[0, 12] = "Periode-start";
                DataArrayBudget2[0, 13] = "Periode-slutt";
                DataArrayBudget2[0, 14] = "Budsjett-i-periode";
                DataArrayBudget2[0, 15] = "Forbruk-i-periode";
                DataArrayBudget2[0, 16] = "Timer-utenfor-budsjett";
                DataArrayBudget2[0, 17] = "DB";

                position = "2";

                //copy in header
                for (int j = 0; j <= conf_WorkPlanDataArrCol; j++)
                {
                    position = "3; j=" + j.ToString();
                    DataArray2[0, j] = DataArray[0, j];
                }

                // Set only if every header was written without an exception.
                b_HeaderSet = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed method AddHeader2()." + "\n" + ex.ToString() + "\nPosition: " + position + "\nconf_WorkPlanDataArrCol=" + conf_WorkPlanDataArrCol, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns the parsed value, or 0 for text that does not parse under the current culture,
        /// so a result of 0 cannot tell "0" apart from bad input.
        /// </summary>
        private float StringToFloat(string inStr)
        {
            float ret = 0f;
            if (float.TryParse(inStr, out ret) == true)
            {
                return ret;
            }
            return 0f;
        }

        /// <summary>
        /// Same as StringToFloat for integers: unparsable text gives 0.
        /// </summary>
        private int StringToInt(string inStr)
        {
            int ret = 0;
            if (int.TryParse(inStr, out ret) == true)
            {
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// Clears a fixed block on each of the three sheets, then writes each array in one
        /// assignment from A1. A range is written only when its array has at least one data row, so
        /// an empty result leaves that sheet without even a header row.
        /// </summary>
        private void PasteDataToXls()
        {
            string position = "1";
            try
            {
                position = "2";
                Excel.Range cell1 = (Excel.Range)WS.Cells[1, 1];
                Excel.Range cell1_2 = (Excel.Range)WS2.Cells[1, 1];
                Excel.Range cell1_3 = (Excel.Range)WS3.Cells[1, 1];
                Excel.Range cell2 = null;
                Excel.Range cell2_2 = null;
                Excel.Range cell2_3 = null;

                position = "3";
                // The cleared block covers rows 1 to 15000 and the sheet range width of each
                // array. Content below row 15000 or to the right of the block is left in place.
                Excel.Range cellLast = (Excel.Range)WS.Cells[15000, conf_WorkPlanDataArrCol];
                Excel.Range cellLast2 = (Excel.Range)WS2.Cells[15000, conf_WorkBudgetDataArrCol];
                Excel.Range cellLast3 = (Excel.Range)WS3.Cells[15000, conf_WorkBudget2DataArrCol];

                position = "4";

                WS.get_Range(cell1, cellLast).Delete(System.Type.Missing);
                WS2.get_Range(cell1_2, cellLast2).Delete(System.Type.Missing);
                WS3.get_Range(cell1_3, cellLast3).Delete(System.Type.Missing);


                position = "5";

                // Fresh A1 references are taken after the delete, and each write range starts from
                // them.
                cell1 = (Excel.Range)WS.Cells[1, 1];
                cell1_2 = (Excel.Range)WS2.Cells[1, 1];
                cell1_3 = (Excel.Range)WS3.Cells[1, 1];

                position = "6";
                // For example, a currRow of 5 makes the range run from A1 to row 6 and column 27:
                // one header row plus five data rows.
                if (currRow > 0)
                {
                    cell2 = (Excel.Range)WS.Cells[currRow + 1, conf_WorkPlanDataArrCol];
                }
                if (currRowBudget > 0)
                {
                    cell2_2 = (Excel.Range)WS2.Cells[currRowBudget + 1, conf_WorkBudgetDataArrCol];
                }
                if (currRowBudget2 > 0)
                {
                    cell2_3 = (Excel.Range)WS3.Cells[currRowBudget2 + 1, conf_WorkBudget2DataArrCol];
                }

                position = "7";
                // The date filter runs just before the write. The range height still follows
                // currRow, so rows dropped by the filter become blank rows at the bottom of the
                // block.
                if (DataArray2 != null && DataArray2.Length > 0 && cell1 != null && cell2 != null)
                {
                    CleanWrongDates();
                    WS.get_Range(cell1, cell2).Value = DataArray2;
                }
                if (DataArrayBudget != null && DataArrayBudget.Length > 0 && cell1_2 != null && cell2_2 != null)
                {
                    WS2.get_Range(cell1_2, cell2_2).Value = DataArrayBudget;
                }
                if (DataArrayBudget2 != null && DataArrayBudget2.Length > 0 && cell1_3 != null && cell2_3 != null)
                {
                    WS3.get_Range(cell1_3, cell2_3).Value = DataArrayBudget2;
                }
                position = "8";
            }
            catch (Exception ex)
            {
                MessageBox.Show("PasteDataToXls ERROR: " + ex.ToString() + "\nPosition: " + position, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Copies into DataArray2, packed from row 1, every DataArray row whose Ordre is non-blank
        /// and whose date lies in the user's range. For example, rows with dates in, out, in and in
        /// fill DataArray2 rows 1 to 3 with source rows 1, 3 and 4, and leave row 4 null.
        /// </summary>
        private void CleanWrongDates()
        {

            int rows = 0;
            int cols = 0;

            rows = DataArray.GetLength(0);
            cols = DataArray.GetLength(1);

            // Index of the last row written to DataArray2, incremented before each copy so that
            // kept rows start at row 1.
            int i2 = 0;
            string position = "1";

            try
            {
                position = "2";

                // The bound reaches one row past the last filled one. DataArray must therefore
                // have at least currRow + 2 rows.
                for (int i = 1; i <= currRow + 1; i++)
                {
                    position = "3; i=" + i.ToString().Trim();
                    // A row with a null or blank Ordre is skipped; the rows after it are still
                    // copied.
                    if (DataArray[i, 0] == null) { continue; }
                    position = "4; i=" + i.ToString().Trim();
                    if (DataArray[i, 0].ToString().Trim() == "") { continue; }

                    position = "5; i=" + i.ToString().Trim();
                    // Column 2 is never null for a filled row, because the fill method always
                    // stores the trimmed text of Dato there.
                    if (CheckIfCurrentDateIsInEnterredByUserRange(DataArray[i, 2].ToString()))
                    {

                        i2++;
                        position = "6; i=" + i.ToString().Trim();
                        for (int j = 0; j <= conf_WorkPlanDataArrCol; j++)
                        {
                            position = "7; i=" + i.ToString().Trim() + "; j=" + j.ToString();
                            DataArray2[i2, j] = DataArray[i, j];
                            position = "8; i=" + i.ToString().Trim() + "; j=" + j.ToString();
                        }
                        position = "9; i=" + i.ToString().Trim();
                    }
                    position = "10; i=" + i.ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("CleanWrongDates ERROR: " + ex.ToString() + "\nPosition: " + position, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Parses a dd.MM.yyyy date and returns true only when it lies within DateFromReal to
        /// DateToReal, both ends included. Blank input returns false, and so does input that fails
        /// to parse, after a message box is shown.
        /// </summary>
        private bool CheckIfCurrentDateIsInEnterredByUserRange(string inDate)
        {
            bool ret = true;

            DateTimeFormatInfo dfi = new DateTimeFormatInfo();
            dfi.ShortDatePattern = "dd.MM.yyyy";
            dfi.DateSeparator = ".";

            string position = "1";

            if (inDate.Trim() != "")
            {

                try
                {
                    position = "2";

                    // The format info supplies the day-first pattern and the dot separator, so a
                    // value such as 07.03 is read with 07 as the day.
                    DateTime thisDate = Convert.ToDateTime(inDate.Trim(), dfi);

                    position = "3";

                    // The parsed date has no time of day, so a DateFromReal that carries a time
                    // later than midnight excludes rows dated on that first day.
                    if (DateFromReal <= thisDate && thisDate <= DateToReal)
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }

                    position = "4";
                }
                catch (Exception ex)
                {
                    ret = false;
                    MessageBox.Show("CheckIfCurrentDateIsInEnterredByUserRange ERROR: " + ex.ToString() + "\nPosition: " + position, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        #endregion
    }
}
