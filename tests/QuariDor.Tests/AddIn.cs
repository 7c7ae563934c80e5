using System;
using Microsoft.Office.Interop.Excel;
using OfficeStandIn;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.CutoffEntry;
using QuariDor.Domain.Judgement.CutoffEntry.General;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Master.Context;
using QuariDor.Master.Context.Window;
using QuariDor.Services.DI;
using QuariDor.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuariDor.Tests
{
    /// <summary>
    /// The add-in as the stand-in host loads it, once per test run (its DI and Globals are
    /// process-wide), and helpers to lay out sheets on it.
    /// </summary>
    internal static class AddIn
    {
        private static readonly Lazy<ExcelHost> LoadedHost = new Lazy<ExcelHost>(() =>
        {
            var host = new ExcelHost();
            host.Load(factory => new ThisAddIn(factory));
            return host;
        });

        public static ExcelHost Host => LoadedHost.Value;

        public static Application App => Host.Application;

        /// <summary>
        /// A service from the add-in's DI, once the add-in has configured it.
        /// </summary>
        public static T Resolve<T>()
        {
            _ = Host;
            return DIServiceProvider.GetService<T>();
        }

        /// <summary>
        /// The window context that the add-in keeps for the active window.
        /// </summary>
        public static IWindowContext CurrentWindow =>
            Resolve<MasterWindowContextRegistry>().InitGetWindowContextIfNotExistent(App.ActiveWindow.Hwnd, App);

        /// <summary>
        /// A new workbook, activated, whose first sheet holds the rows from A1.
        /// </summary>
        public static Worksheet NewSheet(params object[][] rows)
        {
            var sheet = (Worksheet)Host.Application.Workbooks.Add().Worksheets[1];
            Fill(sheet, rows);
            return sheet;
        }

        public static void Fill(Worksheet sheet, object[][] rows)
        {
            for (int row = 0; row < rows.Length; row++)
                for (int column = 0; column < rows[row].Length; column++)
                    sheet.Cells[row + 1, column + 1].Value2 = rows[row][column];
        }

        public static void Select(Worksheet sheet, int row, int firstColumn, int lastColumn) =>
            sheet.Range[sheet.Cells[row, firstColumn], sheet.Cells[row, lastColumn]].Select();

        /// <summary>
        /// The cell's OLE fill colour, or null when it has no fill.
        /// </summary>
        public static int? FillOf(Worksheet sheet, int row, int column)
        {
            Interior interior = sheet.Cells[row, column].Interior;
            return Equals(interior.Pattern, XlPattern.xlPatternNone) ? (int?)null : Convert.ToInt32(interior.Color);
        }

        public static int Ole(uint rgb) => ColorUtils.ArgbUintToOleInt(rgb);

        public static bool IsHidden(Worksheet sheet, int row) => (bool)sheet.Rows[row].Hidden;

        public static MeasuredJudgementRequest Measured(JudgementKind kind, double great, double good, double weak) =>
            new MeasuredJudgementRequest(kind)
            {
                GreatCutoffEntry = new NumericCutoffEntry(great, ColorConstants.DEFAULT_COLOR_GREAT),
                GoodCutoffEntry = new NumericCutoffEntry(good, ColorConstants.DEFAULT_COLOR_GOOD),
                WeakCutoffEntry = new NumericCutoffEntry(weak, ColorConstants.DEFAULT_COLOR_WEAK),
                PoorCutoffEntry = new PoorJudgementCutoffEntry(ColorConstants.DEFAULT_COLOR_POOR)
            };
    }
}
