/*
 * Builds a staffing overview in a new Excel workbook: one table per employee or per order for each
 * Monday-to-Sunday week that has work plan rows. _OpenRS reads the report parameters, resolves
 * data services and settings through a bootstrapper, writes a four-line header, and then loops
 * over groups and weeks, calling DrawWeekTable for each week that has rows. DrawWeekTable shares
 * the worksheet, the Row cursor, the chosen columns and the number formats with _OpenRS through
 * fields, so it only works after _OpenRS has set them. Sums, monthly hours and position
 * percentages are written as Excel formulas, which are calculated when automatic calculation is
 * switched back on at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DLLReportInterop;
using Fennotor.Common.Utils;
using Fennotor.Common.Utils.Filters;
using Fennotor.Common.Utils.ObjectExtensions;
using Fennotor.Common.Utils.WhereExtensions;
using Fennotor.Connections.USInterop;
using Fennotor.Connections.UserConnectionsInterop;
using Fennotor.WorkPlan;
using Fennotor.WorkPlan.Bootstrapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.EFModels.UniT;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan;
using Fennotor.WorkPlan.Data.Main;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.NameSources;
using Fennotor.WorkPlan.Main;
using Excel = Microsoft.Office.Interop.Excel;
using Fennotor.WorkPlan.Common;
using System.Data.Entity;
using System.Reflection;

namespace DalraLio
{
    /// <summary>
    /// Exposed to COM under a fixed class ID with no generated class interface, so COM clients
    /// reach it only through the interfaces it implements.
    /// </summary>
    [Guid("5CEEBA05-B7BF-47F6-8950-BC4C9174A067"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class OverviewPerWeek : DLLReport
    {
        /// <summary>
        /// Maps the numbers passed in parameter 1 to DataTable column names; the order of those
        /// numbers decides the order of the leading report columns. An unknown number makes the
        /// lookup in DrawWeekTable throw KeyNotFoundException.
        /// </summary>
        private Dictionary<int, string> ColNumbers = new Dictionary<int, string>() {
            { 100, "Type" },
            { 101, "Description" },
            { 102, "OrderRef" },
            { 112, "OrderName" },
            { 103, "EmployeeRef" },
            { 113, "EmployeeName" },
            { 104, "HourActivityRef" },
            { 114, "HourActivityName" },
            { 106, "CustomerRef" },
            { 116, "CustomerName" },
            { 201, "Dim1" },
            { 202, "Dim2" },
            { 203, "Dim3" },
            { 204, "Dim4" },
            { 205, "Dim5" },
            { 206, "Dim6" },
            { 207, "Dim7" },
            { 208, "Dim8" },
            { 209, "Dim9" },
            { 210, "Dim10" },
        };

        /// <summary>
        /// Its keys define every column of the DataTable built in DrawWeekTable, and its values are
        /// the header texts written to the sheet. Because every table column comes from these keys,
        /// every selected column always has a label.
        /// </summary>
        private Dictionary<string, string> ColLabels = new Dictionary<string, string>() {
            { "Type", "Type" },
            { "Description", "Beskrivelse" },
            { "Reference", "Referanse" },
            { "OrderRef", "Ordre" },
            { "OrderName", "Ordrenavn" },
            { "EmployeeRef", "Ansatt" },
            { "EmployeeName", "Ansattnavn" },
            { "HourActivityRef", "Timeart" },
            { "HourActivityName", "Timeartnavn" },
            { "CustomerRef", "Kunde" },
            { "CustomerName", "Kundenavn" },
            { "Dim1", "Prosjekt" },
            { "Dim2", "Avdeling" },
            { "Dim3", "Ansvar" },
            { "Dim4", "Område" },
            { "Dim5", "Dim5" },
            { "Dim6", "Dim6" },
            { "Dim7", "Dim7" },
            { "Dim8", "Dim8" },
            { "Dim9", "Dim9" },
            { "Dim10", "Dim10" },
            { "Day0", "Mandag" },
            { "Day1", "Tirsdag" },
            { "Day2", "Onsdag" },
            { "Day3", "Torsdag" },
            { "Day4", "Fredag" },
            { "Day5", "Lørdag" },
            { "Day6", "Søndag" },
            { "PerWeek", "Per uke" },
            { "PerMonth", "Per måned" },
            { "PercentPosition", "%-stilling" },
        };

        /// <summary>
        /// The services below are resolved once in _OpenRS and stored here so that DrawWeekTable
        /// can use them.
        /// </summary>
        private IWorkPlanDbSource workPlanDbSource;
        private IConnectionFactory connectionFactory;
        private ISettingsRepository settings;
        private IWorkPlanTypeNameSource workPlanTypeNameSource;
        private IOrderNameSource orderNameSource;
        private IEmployeeNameSource employeeNameSource;
        private IHourActivityNameSource hourActivityNameSource;
        private ICustomerNameSource customerNameSource;
        private WorkPlanDB WorkPlanDB;
        private IUniLoginInfo uniLoginInfo;
        private IUserLocks UserLocks;
        private Excel.Application App;
        private Excel.Workbook WB;
        private Excel.Worksheet WS;
        /// <summary>
        /// The next free worksheet row. _OpenRS and each DrawWeekTable call move it forward, so the
        /// tables stack down the sheet in the order they are drawn.
        /// </summary>
        private int Row;

        /// <summary>
        /// Employee gives one table per employee and week, and Order gives one per order and week.
        /// With any other value only the header block is written.
        /// </summary>
        private GroupMode GroupMode;
        private int[] SelectedColumns;
        private string EmployeeFrom;
        private string EmployeeTo;
        private string OrderFrom;
        private string OrderTo;
        private string DepartmentFrom;
        private string DepartmentTo;
        private DateTime DateFrom;
        private DateTime DateTo;
        private bool ShowZeroWorkPlans;
        private int NumDecimals;
        /// <summary>
        /// Multiplier from weekly hours to monthly hours, used in the PerMonth formula.
        /// </summary>
        private decimal MonthFactor;
        /// <summary>
        /// Divisor from monthly hours to the PercentPosition fraction.
        /// </summary>
        private decimal HoursPerMonth;
        private string HourStringFormat;
        private string PercentFormat;
        private IFactory<UniTDbContext> uniTDbContextFactory;

        /// <summary>
        /// Runs the whole report: it parses the parameters, sets up services and Excel, and draws
        /// every week table before showing the workbook.
        /// </summary>
        protected override bool _OpenRS()
        {
            // The filter is used only to produce the description text in the fourth header row.
            SimpleSqlFilterManager Filter = new SimpleSqlFilterManager();

            // Parameters are positional: 0 group mode, 1 comma-separated column numbers, 2–7 the
            // employee, order and department ranges, 8–9 the date range, and 10 the zero-row flag.
            GroupMode = Parameters[0].To<GroupMode>();
            SelectedColumns = Array.ConvertAll(Parameters[1].Split(','), x => x.To<int>());
            EmployeeFrom = Parameters[2];
            EmployeeTo = Parameters[3];
            OrderFrom = Parameters[4];
            OrderTo = Parameters[5];
            DepartmentFrom = Parameters[6];
            DepartmentTo = Parameters[7];
            DateFrom = Parameters[8].To<DateTime>();
            DateTo = Parameters[9].To<DateTime>();
            // Any nonzero value keeps rows whose seven day amounts are all zero.
            ShowZeroWorkPlans = Parameters[10].To<int>() != 0;
            Filter.AddBetween("Employee", "Ansatt", "", EmployeeFrom, EmployeeTo);
            Filter.AddBetween("Order", "Ordre", "", OrderFrom, OrderTo);
            Filter.AddBetween("Department", "Avdeling", "", DepartmentFrom, DepartmentTo);
            Filter.AddBetween("Date", "Dato", "", DateFrom, DateTo, false, "", "{0:d}");

            // The bootstrapper is built from the current connection details. Every service
            // resolved from it, and all the report drawing, is used inside this using block.
            USUniConnectionInfo USUniConnectionInfo = new USUniConnectionInfo(US);
            using (Fennotor.WorkPlan.Main.Bootstrapper bootstrapper = new Fennotor.WorkPlan.Main.Bootstrapper(new Fennotor.WorkPlan.Startup.WorkPlanStartupInfo() {
                Connection = {
                    DataSource = USUniConnectionInfo.DataSource,
                    UserId = USUniConnectionInfo.UserId,
                    Password = USUniConnectionInfo.Password,
                    ClientNo = USUniConnectionInfo.ClientNo,
                    ClientYear = USUniConnectionInfo.ClientYear,
                    UniUserId = USUniConnectionInfo.UniUserId,
                    ModuleId = USUniConnectionInfo.ModuleId,
                },
                GroupMode = Fennotor.WorkPlan.GroupMode.None,
            })) {
                settings = bootstrapper.Get<ISettingsRepository>();
                connectionFactory = bootstrapper.Get<IConnectionFactory>();
                workPlanDbSource = bootstrapper.Get<IWorkPlanDbSource>();
                uniTDbContextFactory = bootstrapper.Get<IFactory<UniTDbContext>>();
                workPlanTypeNameSource = bootstrapper.Get<IWorkPlanTypeNameSource>();
                orderNameSource = bootstrapper.Get<IOrderNameSource>();
                employeeNameSource = bootstrapper.Get<IEmployeeNameSource>();
                hourActivityNameSource = bootstrapper.Get<IHourActivityNameSource>();
                customerNameSource = bootstrapper.Get<ICustomerNameSource>();

                // Opened here because FetchWeekTable is called on it for every group and week.
                WorkPlanDB = workPlanDbSource.CreateWorkPlanDb();
                WorkPlanDB.Open();
                uniLoginInfo = bootstrapper.Get<IUniLoginInfo>();
                UserLocks = bootstrapper.Get<IUserLocks>();

                // NumDecimals takes 2 as the fallback passed to TryTo, and it sets the decimals of
                // both number formats below.
                NumDecimals = settings.Get("workplan.decimals_in_amount").TryTo<int>(2);
                // With 2 decimals this gives "0.00;[Red]-0.00;-": positive values show as 12.50,
                // negatives show in red as -12.50, and zero shows as a dash.
                HourStringFormat = "0." + new string('0', NumDecimals) + ";[Red]-0." + new string('0', NumDecimals) + ";-";
                PercentFormat = "0." + new string('0', NumDecimals) + "%";
                MonthFactor = settings.Get("workplan.month_factor").TryTo<decimal>(4.3333M);
                HoursPerMonth = settings.Get("workplan.hours_per_month").TryTo<decimal>(162.5M);


                // Starts the COM application from its class ID. Everything after this sits in the
                // try block, so the finally block restores calculation and releases the
                // application once it exists.
                App = (Excel.Application) Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

                try {
                    WB = App.Workbooks.Add(Type.Missing);
                    WS = (Excel.Worksheet) WB.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    // Manual calculation stops Excel from recalculating after each formula is
                    // written. The finally block switches it back to automatic so that all
                    // formulas are evaluated at the end.
                    App.Calculation = Excel.XlCalculation.xlCalculationManual;

                    Row = 1;

                    // Rows 1–4 hold the title, the run date, the user's name and the filter text.
                    // After these, Row is 5.
                    Excel.Range Rng = WS.Cells[Row++, 1];
                    Rng.set_Value(Type.Missing, "BEMANNINGSLISTE");
                    Rng.Font.Size = 24;
                    Rng.Font.Bold = true;
                    WS.Cells[Row++, 1].Value = "(" + DateTime.Now.ToShortDateString() + ")";
                    // The current user's ID is bound to @0, and the Name returned is written
                    // as-is.
                    WS.Cells[Row++, 1].Value = connectionFactory.ExecuteScalar("SELECT Name FROM uniadmin..adm_User WHERE ID = @0;", uniLoginInfo.UserId);
                    WS.Cells[Row++, 1].Value = Filter.GetDescriptionString("");

                    // The filter description above was already written with the dates as given.
                    // Only the queries and the week loop use these bounds. Stepping 7 days from
                    // DateFrom keeps each week start on the same weekday.
                    DateFrom = DateFrom.DateByDayOfWeek(DayOfWeek.Monday);
                    DateTo = DateTo.DateByDayOfWeek(DayOfWeek.Sunday);

                    // Starts empty, and each And adds one condition to the work plan filter shared
                    // by every week query below.
                    System.Linq.Expressions.Expression<Func<WorkPlan, bool>> WPWhereAnd = null;
                    // The department range and the user's locks apply to every week table in both
                    // group modes.
                    WPWhereAnd = WhereExtensions.And(WPWhereAnd, WhereUtils.MakeBetween<WorkPlan, int>(z => z.Dim2, DepartmentFrom, DepartmentTo));
                    // A lock value above zero is active. A Between with equal bounds pins the
                    // field to that single value.
                    if (UserLocks.Employee > 0) {
                        WPWhereAnd = WPWhereAnd.And(WhereUtils.MakeBetween<WorkPlan, int>(x => x.EmployeeRef, UserLocks.Employee, UserLocks.Employee));
                    }
                    if (UserLocks.Dim2 > 0) {
                        WPWhereAnd = WPWhereAnd.And(WhereUtils.MakeBetween<WorkPlan, int>(x => x.Dim2, UserLocks.Dim2, UserLocks.Dim2));
                    }

                    // In employee mode the row query finds which employees have rows in the
                    // ranges, and each employee then gets one table per week.
                    if (GroupMode == GroupMode.Employee) {
                        using (var db = uniTDbContextFactory.Create()) {
                            System.Linq.Expressions.Expression<Func<WorkPlanRow, bool>> WPRWhereAnd = null;
                            // Applied to work plan rows, not work plans, so that only employees
                            // with a row inside the date range are listed.
                            WPRWhereAnd = WhereUtils.MakeBetween<WorkPlanRow, int>(x => x.WorkPlan.EmployeeRef, EmployeeFrom, EmployeeTo);
                            WPRWhereAnd = WPRWhereAnd.And(WhereUtils.MakeBetween<WorkPlanRow, int>(x => x.WorkPlan.OrderRef, OrderFrom, OrderTo));
                            WPRWhereAnd = WPRWhereAnd.And(WhereUtils.MakeBetween<WorkPlanRow, DateTime>(x => x.Date, DateFrom, DateTo));

                            if (UserLocks.Employee > 0) {
                                WPRWhereAnd = WPRWhereAnd.And(WhereUtils.MakeBetween<WorkPlanRow, int>(x => x.WorkPlan.EmployeeRef, UserLocks.Employee, UserLocks.Employee));
                            }
                            if (UserLocks.Dim2 > 0) {
                                WPRWhereAnd = WPRWhereAnd.And(WhereUtils.MakeBetween<WorkPlanRow, int>(x => x.WorkPlan.Dim2, UserLocks.Dim2, UserLocks.Dim2));
                            }

                            // The distinct employee refs are loaded into a list before the loop,
                            // so the drawing that follows runs against a fixed set.
                            foreach (var empref in db.WorkPlanRows.Where(WPRWhereAnd).Select(wpr => wpr.WorkPlan.EmployeeRef).Distinct().ToList()) {
                                // For a range that spans two Monday-to-Sunday weeks, d is first
                                // the starting Monday and then the Monday seven days later. The
                                // next step passes DateTo and ends the loop.
                                for (DateTime d = DateFrom; d <= DateTo; d += TimeSpan.FromDays(7)) {
                                    System.Linq.Expressions.Expression<Func<WorkPlan, bool>> WPWhereAnd2;
                                    // The filter for this employee and week combines the shared
                                    // department and lock conditions, equality on this employee
                                    // and the order range.
                                    WPWhereAnd2 = WPWhereAnd.And(x => x.EmployeeRef == empref);
                                    WPWhereAnd2 = WPWhereAnd2.And(WhereUtils.MakeBetween<WorkPlan, int>(x => x.OrderRef, OrderFrom, OrderTo));

                                    var WeekViewRows = WorkPlanDB.FetchWeekTable(d, WPWhereAnd2).ToList();

                                    // Weeks without rows draw nothing. A week whose rows are all
                                    // zero still gets a header and a total when ShowZeroWorkPlans
                                    // is off, because those rows are skipped only inside
                                    // DrawWeekTable.
                                    if (WeekViewRows.Count >= 1) {
                                        DrawWeekTable(WeekViewRows, d, empref);
                                    }
                                }
                            }

                        }
                    } else if (GroupMode == GroupMode.Order) {
                        // Order mode mirrors employee mode, with the roles of order and employee
                        // swapped.
                        using (var db = uniTDbContextFactory.Create()) {
                            System.Linq.Expressions.Expression<Func<WorkPlanRow, bool>> WPRWhereAnd = null;
                            WPRWhereAnd = WhereUtils.MakeBetween<WorkPlanRow, int>(x => x.WorkPlan.OrderRef, OrderFrom, OrderTo);
                            WPRWhereAnd = WPRWhereAnd.And(WhereUtils.MakeBetween<WorkPlanRow, int>(x => x.WorkPlan.EmployeeRef, EmployeeFrom, EmployeeTo));
                            WPRWhereAnd = WPRWhereAnd.And(WhereUtils.MakeBetween<WorkPlanRow, DateTime>(x => x.Date, DateFrom, DateTo));

                            // The department lock narrows the orders listed here; the employee
                            // lock narrows their week tables through WPWhereAnd.
                            if (UserLocks.Dim2 > 0) {
                                WPRWhereAnd = WPRWhereAnd.And(WhereUtils.MakeBetween<WorkPlanRow, int>(x => x.WorkPlan.Dim2, UserLocks.Dim2, UserLocks.Dim2));
                            }

                            // Lists the distinct orders that have rows in all three ranges, with
                            // the department lock applied.
                            foreach (var orderref in db.WorkPlanRows.Where(WPRWhereAnd).Select(wpr => wpr.WorkPlan.OrderRef).Distinct().ToList()) {
                                for (DateTime d = DateFrom; d <= DateTo; d += TimeSpan.FromDays(7)) {
                                    System.Linq.Expressions.Expression<Func<WorkPlan, bool>> WPWhereAnd2;
                                    // The filter for this order and week adds equality on this
                                    // order and the employee range to the shared conditions, which
                                    // include the employee lock.
                                    WPWhereAnd2 = WPWhereAnd.And(x => x.OrderRef == orderref);
                                    WPWhereAnd2 = WPWhereAnd2.And(WhereUtils.MakeBetween<WorkPlan, int>(x => x.EmployeeRef, EmployeeFrom, EmployeeTo));

                                    var WeekViewRows = WorkPlanDB.FetchWeekTable(d, WPWhereAnd2).ToList();

                                    if (WeekViewRows.Count >= 1) {
                                        DrawWeekTable(WeekViewRows, d, orderref);
                                    }
                                }
                            }
                        }
                    }

                }
                finally {
                    // Runs even when drawing fails, so the user always gets a visible workbook
                    // with formulas recalculated.
                    App.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
                    App.Visible = true;

                    // Releases this code's reference to the application. The workbook stays open
                    // in the now visible window.
                    Marshal.FinalReleaseComObject(App);
                }
            }

            return false;
        }

        /// <summary>
        /// Writes one table for one group and one week at Row: a group line and a week line, column
        /// headers, one line per shown row, and a SUM line. It leaves Row just below the total.
        /// </summary>
        private void DrawWeekTable(IEnumerable<WeekViewRow> weekViewRows, DateTime date, int groupRef)
        {
            // Leaves blank rows before the table. With Row at 5, the first group line goes on row
            // 8, the week line on row 9, the headers on row 11 and the data from row 12.
            Row += 2;

            Row++;
            WS.Cells[Row, 1] = GroupMode == GroupMode.Order ? "Ordre:" : "Ansatt:";
            WS.Cells[Row, 2] = groupRef;
            // The group label and the name source both follow GroupMode, so an order table shows
            // the order's name and an employee table shows the employee's name.
            WS.Cells[Row, 3] = GroupMode == GroupMode.Order ? orderNameSource.GetName(groupRef) : employeeNameSource.GetName(groupRef);

            Row++;
            WS.Cells[Row, 1] = "Uke:";
            WS.Cells[Row, 2] = date.GetWeekNumber();
            WS.Cells[Row, 3] = "(" + date.DateByDayOfWeek(DayOfWeek.Monday).ToShortDateString() + " - " + date.DateByDayOfWeek(DayOfWeek.Sunday).ToShortDateString() + ")";

            // Hvilke kolonner er med i denne rapporten
            var cols = new List<DataColumn>();
            // Maps Day0–Day6, PerWeek and PerMonth to their positions in cols, and these positions
            // drive the SUM row. PercentPosition is not added, so it gets no total.
            var DayCols = new Dictionary<string, int>();
            // Stays -1 if every row is skipped. Otherwise it ends as the last index in cols.
            int LastCol = -1;

            // Opprett datatabellen ---------------------------------------------------------------
            DataTable t = new DataTable();
            // Every column is typed object, so the day columns can hold the WeekViewDay objects
            // themselves and not just their amounts.
            foreach (string colname in ColLabels.Keys) {
                t.Columns.Add(colname, typeof(object));
            }
            foreach (var x in SelectedColumns) {
                string Name = ColNumbers[x];
                cols.Add(t.Columns[Name]);
            }
            // The day columns always follow the selected ones. The PerWeek formula depends on them
            // being the seven cells directly to its left.
            for (int i = 0; i < 7; i++) {
                var dcol = t.Columns["Day" + i.ToString()];
                cols.Add(dcol);
                DayCols.Add(dcol.ColumnName, cols.IndexOf(dcol));
            }

            cols.Add(t.Columns["PerWeek"]);
            // For example, with selected numbers "103,113" the cols indices are Day0–Day6 at 2–8,
            // PerWeek at 9, PerMonth at 10 and PercentPosition at 11.
            DayCols.Add("PerWeek", cols.IndexOf(t.Columns["PerWeek"]));

            cols.Add(t.Columns["PerMonth"]);
            DayCols.Add("PerMonth", cols.IndexOf(t.Columns["PerMonth"]));

            cols.Add(t.Columns["PercentPosition"]);

            foreach (WeekViewRow wpr in weekViewRows) {
                DataRow r = t.NewRow();
                r["Type"] = wpr.Type;
                r["Description"] = wpr.Description;
                r["OrderRef"] = wpr.OrderRef;
                r["OrderName"] = orderNameSource.GetName(wpr.OrderRef);
                r["EmployeeRef"] = wpr.EmployeeRef;
                r["EmployeeName"] = employeeNameSource.GetName(wpr.EmployeeRef);
                r["HourActivityRef"] = wpr.HourActivityRef;
                r["HourActivityName"] = hourActivityNameSource.GetName(wpr.HourActivityRef);
                r["CustomerRef"] = wpr.CustomerRef;
                r["CustomerName"] = customerNameSource.GetName(wpr.CustomerRef);
                r["Dim1"] = wpr.Dim1;
                r["Dim2"] = wpr.Dim2;
                r["Dim3"] = wpr.Dim3;
                r["Dim4"] = wpr.Dim4;
                r["Dim5"] = wpr.Dim5;
                r["Dim6"] = wpr.Dim6;
                r["Dim7"] = wpr.Dim7;
                r["Dim8"] = wpr.Dim8;
                r["Dim9"] = wpr.Dim9;
                r["Dim10"] = wpr.Dim10;

                for (int i = 0; i < 7; i++) {
                    // Stores the day objects Days[0] to Days[6] under Day0–Day6. These are
                    // labelled Monday to Sunday, and Days must hold at least seven entries.
                    r[$"Day{i.ToString()}"] = wpr.Days[i];
                }

                t.Rows.Add(r);
            }


            Row += 2;

            // Skriv labelene ---------------------------------------------------------------------
            int xCol = -1;
            // Column positions are counted from Excel column 2, so the cols index 0 lands in
            // column B. xCol ends as the last cols index and bounds the header band.
            foreach (DataColumn col in cols) {
                xCol++;

                if (ColLabels.ContainsKey(col.ColumnName)) {
                    string colname = col.ColumnName;
                    WS.Cells[Row, 2 + xCol].Value = ColLabels[colname];

                    // Right-aligns the headers of columns that hold numbers or references, to
                    // match their values.
                    if (colname == "PerWeek" || colname == "PerMonth" || colname == "PercentPosition" || colname.StartsWith("Day") || colname.EndsWith("Ref") || colname.StartsWith("Dim")) {
                        WS.Cells[Row, 2 + xCol].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
                    }
                }
            }
            Excel.Range TopLine = WS.get_Range(WS.Cells[Row, 2], WS.Cells[Row, 2 + xCol]);
            TopLine.Borders[Excel.XlBordersIndex.xlEdgeBottom].LineStyle = Excel.XlLineStyle.xlContinuous;
            TopLine.Interior.Color = Color.WhiteSmoke;

            Row++;

            // Skriv verdiene ---------------------------------------------------------------------
            int FirstDataRow = Row;
            foreach (DataRow r in t.Rows) {
                xCol = -1;

                // A row is skipped only when all seven day amounts are exactly zero. Skipped rows
                // take no sheet row, so the following rows move up.
                if (!ShowZeroWorkPlans) {
                    bool CanSkip = true;
                    for (int i = 0; i < 7; i++) {
                        if (((WeekViewRow.WeekViewDay) r["Day" + i.ToString()]).Amount != 0M) {
                            CanSkip = false;
                            break;
                        }
                    }
                    if (CanSkip) {
                        continue;
                    }
                }

                // Read once per row because the day cells need it to decide the yellow marking.
                var Type = ((WorkPlanRegType) r["Type"]);

                foreach (DataColumn col in cols) {
                    xCol++;

                    if (col.ColumnName == "Type") {
                        // The stored type is converted to int and written as its display name, not
                        // as the raw value.
                        WS.Cells[Row, 2 + xCol].Value = workPlanTypeNameSource.GetName(r[col].To<int>());
                    } else if (col.ColumnName == "OrderName") {
                        var v = r["OrderRef"];
                        // The name is looked up again from the ref cell, and a null, DBNull or
                        // zero ref leaves the name cell empty. The cast requires the stored ref to
                        // be a boxed int.
                        if (v != null && v != DBNull.Value && (int) v != 0) {
                            WS.Cells[Row, 2 + xCol] = orderNameSource.GetName((int) v);
                        }
                    } else if (col.ColumnName == "EmployeeName") {
                        var v = r["EmployeeRef"];
                        if (v != null && v != DBNull.Value && (int) v != 0) {
                            WS.Cells[Row, 2 + xCol] = employeeNameSource.GetName((int) v);
                        }
                    } else if (col.ColumnName == "HourActivityName") {
                        var v = r["HourActivityRef"];
                        if (v != null && v != DBNull.Value && (int) v != 0) {
                            WS.Cells[Row, 2 + xCol] = hourActivityNameSource.GetName((int) v);
                        }
                    } else if (col.ColumnName == "CustomerName") {
                        var v = r["CustomerRef"];
                        if (v != null && v != DBNull.Value && (int) v != 0) {
                            WS.Cells[Row, 2 + xCol] = customerNameSource.GetName((int) v);
                        }
                    } else if (col.ColumnName.StartsWith("Day")) {
                        var Cell = WS.Cells[Row, 2 + xCol];
                        // The format is set through reflection with an en-US culture, so the '.'
                        // and ';' in the format string are read in en-US form whatever the user's
                        // locale.
                        Cell.GetType().InvokeMember("NumberFormat", BindingFlags.SetProperty, null, Cell, new object[] { HourStringFormat }, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

                        var Amount = ((WeekViewRow.WeekViewDay) r[col]).Amount;
                        Cell.Value = Amount;

                        // Deviation days (rule rows with status 1) are marked yellow.
                        if (Type == WorkPlanRegType.Rule && ((WeekViewRow.WeekViewDay) r[col]).Status == 1) {
                            Cell.Interior.Color = Color.Yellow;
                        }
                    } else if (col.ColumnName == "PerWeek") {
                        // The weekly sum covers the seven cells to the left. With PerWeek in
                        // column K, this writes =SUM($D$n:$J$n).
                        WS.Cells[Row, 2 + xCol].Formula = "=SUM(" + WS.Cells[Row, 2 + xCol - 7].Address + ":" + WS.Cells[Row, 2 + xCol - 1].Address + ")";
                    } else if (col.ColumnName == "PerMonth") {
                        // InvariantCulture keeps the factor as "4.3333" in the formula. A week of
                        // 37.5 hours gives 37.5 * 4.3333 = 162.49875.
                        WS.Cells[Row, 2 + xCol].Formula = "=(" + WS.Cells[Row, 2 + xCol - 1].Address + " * " + MonthFactor.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
                        WS.Cells[Row, 2 + xCol].GetType().InvokeMember("NumberFormat", BindingFlags.SetProperty, null, WS.Cells[Row, 2 + xCol], new object[] { HourStringFormat }, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    } else if (col.ColumnName == "PercentPosition") {
                        // Divides the PerMonth cell to its left by HoursPerMonth. For example,
                        // 162.49875 / 162.5 ≈ 0.99999, which shows as 100.00% with two decimals.
                        WS.Cells[Row, 2 + xCol].Formula = "=(" + WS.Cells[Row, 2 + xCol - 1].Address + " / " + HoursPerMonth.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
                        WS.Cells[Row, 2 + xCol].GetType().InvokeMember("NumberFormat", BindingFlags.SetProperty, null, WS.Cells[Row, 2 + xCol], new object[] { PercentFormat }, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    } else {
                        // References, dimensions and the description are written unchanged.
                        WS.Cells[Row, 2 + xCol] = r[col];
                    }
                }

                // Every written row goes through all of cols, so any written row sets LastCol to
                // the last cols index.
                if (xCol > LastCol) {
                    LastCol = xCol;
                }

                Row++;
            }

            // Skriv totalsummene -----------------------------------------------------------------
            int LastDataRow = Row - 1;

            // The SUM label goes in column B, the first table column.
            WS.Cells[Row, 2].Value = "SUM";

            foreach (var kvp in DayCols) {
                // Converts a cols index to an Excel column in the same way as the header and data
                // loops (index 0 goes to column 2).
                int xDay = 2 + kvp.Value;
                // Each total sums its column from the first data row to the last one written, so
                // rows skipped as zero are simply not part of the range. With every row skipped
                // there is no range, and the total is 0.
                WS.Cells[Row, xDay].Formula = LastDataRow < FirstDataRow ? "=0" : "=SUM(" + WS.Cells[FirstDataRow, xDay].Address + ":" + WS.Cells[LastDataRow, xDay].Address + ")";
                // Right-aligned like the numeric headers above.
                WS.Cells[Row, xDay].HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
            }
            // The total band spans from column B to the last column written.
            Excel.Range AboveTotalLine = WS.get_Range(WS.Cells[Row, 2], WS.Cells[Row, 2 + LastCol]);
            AboveTotalLine.Interior.Color = Color.LightSkyBlue;
            AboveTotalLine.Borders[Excel.XlBordersIndex.xlEdgeTop].LineStyle = Excel.XlLineStyle.xlContinuous;
            AboveTotalLine.Borders[Excel.XlBordersIndex.xlEdgeBottom].LineStyle = Excel.XlLineStyle.xlDouble;

            // Leaves Row on the first row after the total, and the next table adds its own gap
            // from there.
            Row++;
        }

        /// <summary>
        /// COM clients create the class through this public parameterless constructor.
        /// </summary>
        public OverviewPerWeek() : base() { }
    }
}
