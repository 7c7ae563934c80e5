/*
 * Drives the add-in from the command line against the OfficeStandIn host. It loads the add-in,
 * fills the first sheet of a new workbook from a CSV file, and then reads the remaining arguments
 * as a queue of steps, each step taking a fixed number of following words. A step goes to one of
 * three places: the ActionPaneController that the host returns as its automation object, the
 * host's ribbon click and toggle calls, or the Excel object model directly. After the load, and
 * after every step whether it worked or threw, the sheet is printed with each cell's fill band,
 * hidden rows, the status bar and the pressed ribbon toggles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using QuariDor;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.CutoffEntry;
using QuariDor.Domain.Judgement.CutoffEntry.General;
using QuariDor.Domain.Judgement.Request;
using QuariDor.UI.ViewModels.XamlHost;
using QuariDor.Utils;

namespace ExcelHostExample
{
    /// <summary>
    /// Plays Excel for the add-in: loads a CSV into a new workbook, runs the steps it is given
    /// through the ribbon and the automation object, and prints the sheet after each.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The ribbon control ids that Print asks the host about, listed under "pressed" in this
        /// order.
        /// </summary>
        private static readonly string[] Toggles = { "HidePoor", "HideWeak", "HideGood", "HideGreat", "HideEmpty" };

        /// <summary>
        /// Keys are the default band ARGB constants converted by ColorUtils.ArgbUintToOleInt, so
        /// Print can look up a cell's Interior.Color once it is converted to an int and label the
        /// cell with its band name.
        /// </summary>
        private static readonly Dictionary<int, string> BandOfFill = new Dictionary<int, string>
        {
            { ColorUtils.ArgbUintToOleInt(ColorConstants.DEFAULT_COLOR_GREAT), "Great" },
            { ColorUtils.ArgbUintToOleInt(ColorConstants.DEFAULT_COLOR_GOOD), "Good" },
            { ColorUtils.ArgbUintToOleInt(ColorConstants.DEFAULT_COLOR_WEAK), "Weak" },
            { ColorUtils.ArgbUintToOleInt(ColorConstants.DEFAULT_COLOR_POOR), "Poor" },
        };

        public static int Main(string[] args)
        {
            // Without a CSV path, prints usage and returns exit code 2, the only non-zero code.
            if (args.Length == 0)
            {
                Console.WriteLine("usage: ExcelHost.exe FILE.csv [select A1:C1 | apply measured|cost GREAT GOOD WEAK | apply fixed GREAT GOOD WEAK POOR | remove"
                    + " | click ID | toggle ID on|off | window | licence KEY | buy | pe DATE SYMBOL] ...");
                return 2;
            }

            var host = new OfficeStandIn.ExcelHost();
            // The host calls this factory callback to construct ThisAddIn; the workbook is only
            // added after loading, so the add-in is already running when it opens.
            host.Load(factory => new ThisAddIn(factory));
            var sheet = (Worksheet)host.Application.Workbooks.Add().Worksheets[1];
            LoadCsv(sheet, args[0]);
            Console.WriteLine("> load " + args[0]);
            Print(host, sheet);

            // Arguments after the CSV path are read from left to right, and each step dequeues its
            // own operand words.
            var steps = new Queue<string>(args.Skip(1));
            while (steps.Count > 0)
            {
                string step = steps.Dequeue();
                // Only "apply" reads an extra word, its kind, before its values.
                string kind = step == "apply" ? steps.Dequeue() : null;
                // Operand words per step: apply fixed 4 (Great to Poor), apply measured or cost 3,
                // toggle and pe 2, select, click and licence 1, anything else 0. For example
                // "apply cost 10 20 30 remove" parses as kind cost with values [10, 20, 30], then
                // remove with none. An unknown step reads no words, so the words after it are read
                // as steps. If too few words remain, Dequeue throws outside the try below and the
                // run stops.
                int valueCount = step == "apply" ? (kind == "fixed" ? 4 : 3) : step == "toggle" || step == "pe" ? 2 : step == "select" || step == "click" || step == "licence" ? 1 : 0;
                string[] values = Enumerable.Range(0, valueCount).Select(i => steps.Dequeue()).ToArray();

                // Echoes the step as it was parsed; the null kind of every step other than apply
                // is dropped.
                Console.WriteLine("> " + string.Join(" ", new[] { step, kind }.Concat(values).Where(word => word != null)));
                // A failing step is reported and the loop carries on, so later steps and the print
                // still run.
                try
                {
                    Run(host, sheet, step, kind, values);
                }
                catch (Exception e)
                {
                    Console.WriteLine("  failed: " + e.GetType().Name + ": " + e.Message);
                }

                Print(host, sheet);
            }

            host.Unload();
            return 0;
        }

        private static void Run(OfficeStandIn.ExcelHost host, Worksheet sheet, string step, string kind, string[] values)
        {
            // The cast happens before the switch, so every step, even one that never uses the
            // pane, needs the automation object to be an ActionPaneController.
            var pane = (ActionPaneController)host.AutomationObject;
            switch (step)
            {
                case "select":
                    // "A1:C1" gives two addresses. A single address such as "B2" gives one part,
                    // so the first and last cells are the same and only that cell is selected.
                    string[] cells = values[0].Split(':');
                    sheet.Range[CellAt(sheet, cells[0]), CellAt(sheet, cells[cells.Length - 1])].Select();
                    break;
                case "apply":
                    Console.WriteLine("  executed: " + pane.ApplyJudgement(BuildRequest(kind, values)).WasExecuted);
                    break;
                case "remove":
                    Console.WriteLine("  executed: " + pane.RemoveJudgements().WasExecuted);
                    break;
                case "click":
                    host.Click(values[0]);
                    break;
                case "toggle":
                    // Any word other than "on" turns the toggle off.
                    host.Toggle(values[0], values[1] == "on");
                    break;
                case "window":
                    // Opens another window onto the active workbook.
                    host.Application.ActiveWorkbook.NewWindow();
                    break;
                case "licence":
                    // The async calls are blocked on so output stays in step order.
                    // GetAwaiter().GetResult() rethrows the task's own exception, which Main then
                    // reports.
                    var redeemed = pane.ActivateLicense(values[0]).GetAwaiter().GetResult();
                    Console.WriteLine($"  licence: success {redeemed.IsSuccess}, status {redeemed.StatusCode}, {redeemed.ReasonCode}: {redeemed.Message}; trial line: {pane.GetTrialText()}");
                    break;
                case "buy":
                    var checkout = pane.OpenCheckout().GetAwaiter().GetResult();
                    Console.WriteLine(checkout.Success ? "  checkout opened: " + checkout.Data.CheckoutUrl : "  checkout failed: " + checkout.ErrorMessage);
                    break;
                case "pe":
                    // values[0] is the date and values[1] the symbol, matching "pe DATE SYMBOL"
                    // and the parameter order of GetPeVolitility.
                    var pe = pane.GetPeVolitility(values[0], values[1]).GetAwaiter().GetResult();
                    Console.WriteLine(pe.Success
                        ? $"  {pe.Data.StockSymbol} on {pe.Data.DateRun:yyyy-MM-dd} over {pe.Data.DatesAnalyzed} dates: P/E {pe.Data.CurrentPe}, 52 weeks {pe.Data.MinPe52Week} to {pe.Data.MaxPe52Week}, position {pe.Data.CurrentPositionPercent}% {pe.Data.CurrentPositionAscii}, percentile {pe.Data.Pe52WeekPercentile}"
                            + $"{Environment.NewLine}  band {pe.Data.CurrentPeBandLow}-{pe.Data.CurrentPeBandHigh} for {pe.Data.DaysInCurrentPeBand} days ({pe.Data.DaysInCurrentPeBandPercent}%), most common {pe.Data.MostCommonPeBandLow}-{pe.Data.MostCommonPeBandHigh} for {pe.Data.MostCommonPeBandDays} days ({pe.Data.MostCommonPeBandPercent}%), {pe.Data.CurrentBandVsCommonBand}"
                            + $"{Environment.NewLine}  {pe.Data.PeBehaviorSignal}: {pe.Data.PeBehaviorInterpretation}"
                        : $"  P/E failed ({pe.StatusCode}): {pe.ErrorMessage}");
                    break;
                default:
                    // Main reports this error, but any words meant for the unknown step are then
                    // read as further steps.
                    throw new ArgumentException("unknown step " + step);
            }
        }

        /// <summary>
        /// "fixed" passes all four words through unchanged as word-list cutoffs. Any other kind
        /// builds a measured request: Cost for "cost", Performance otherwise, with three numbers
        /// parsed in the invariant culture (so "1.5", not "1,5") and Poor given only its colour. A
        /// non-number makes double.Parse throw FormatException, which Main reports.
        /// </summary>
        private static IJudgementRequest BuildRequest(string kind, string[] values)
        {
            if (kind == "fixed")
            {
                return new FixedRangeJudgementRequest
                {
                    GreatCutoffEntry = new FixedRangeCutoffEntry(values[0], ColorConstants.DEFAULT_COLOR_GREAT),
                    GoodCutoffEntry = new FixedRangeCutoffEntry(values[1], ColorConstants.DEFAULT_COLOR_GOOD),
                    WeakCutoffEntry = new FixedRangeCutoffEntry(values[2], ColorConstants.DEFAULT_COLOR_WEAK),
                    PoorCutoffEntry = new FixedRangeCutoffEntry(values[3], ColorConstants.DEFAULT_COLOR_POOR)
                };
            }

            return new MeasuredJudgementRequest(kind == "cost" ? JudgementKind.Cost : JudgementKind.Performance)
            {
                GreatCutoffEntry = new NumericCutoffEntry(double.Parse(values[0], CultureInfo.InvariantCulture), ColorConstants.DEFAULT_COLOR_GREAT),
                GoodCutoffEntry = new NumericCutoffEntry(double.Parse(values[1], CultureInfo.InvariantCulture), ColorConstants.DEFAULT_COLOR_GOOD),
                WeakCutoffEntry = new NumericCutoffEntry(double.Parse(values[2], CultureInfo.InvariantCulture), ColorConstants.DEFAULT_COLOR_WEAK),
                PoorCutoffEntry = new PoorJudgementCutoffEntry(ColorConstants.DEFAULT_COLOR_POOR)
            };
        }

        private static void LoadCsv(Worksheet sheet, string path)
        {
            // Line n of the file becomes sheet row n+1 and field m becomes column m+1. Fields are
            // split on every comma, and quotes do not keep a comma inside a field.
            string[] lines = File.ReadAllLines(path);
            for (int row = 0; row < lines.Length; row++)
            {
                string[] fields = lines[row].Split(',');
                for (int column = 0; column < fields.Length; column++)
                {
                    // Numbers are parsed in the invariant culture and stored as doubles ("2.5"
                    // gives 2.5, "1e3" gives 1000). An empty field is stored as null, leaving the
                    // cell blank. Anything else is stored as text.
                    bool isNumber = double.TryParse(fields[column], NumberStyles.Float, CultureInfo.InvariantCulture, out double number);
                    sheet.Cells[row + 1, column + 1].Value2 = isNumber ? number : fields[column] == "" ? null : (object)fields[column];
                }
            }
        }

        /// <summary>
        /// "C1" as a cell of the sheet.
        /// </summary>
        private static Range CellAt(Worksheet sheet, string address)
        {
            // Leading letters, upper-cased, give the column in base 26 with A=1: "ab12" gives
            // letters "AB", column 1*26+2 = 28, row 12. An address with no digits after the
            // letters makes int.Parse throw.
            string letters = new string(address.TakeWhile(char.IsLetter).ToArray()).ToUpperInvariant();
            int column = letters.Aggregate(0, (sum, letter) => sum * 26 + letter - 'A' + 1);
            return sheet.Cells[int.Parse(address.Substring(letters.Length)), column];
        }

        private static void Print(OfficeStandIn.ExcelHost host, Worksheet sheet)
        {
            // Rows and columns run from 1 to the last used row and column, so blank rows or
            // columns before the used range are printed as well.
            Range used = sheet.UsedRange;
            for (int row = 1; row < used.Row + used.Rows.Count; row++)
            {
                var cells = Enumerable.Range(1, used.Column + used.Columns.Count - 1).Select(column =>
                {
                    Range cell = sheet.Cells[row, column];
                    // No fill pattern prints no tag. A fill matching a default band prints its
                    // name, and any other fill prints its raw colour value.
                    string band = Equals(cell.Interior.Pattern, XlPattern.xlPatternNone) ? ""
                        : BandOfFill.TryGetValue(Convert.ToInt32(cell.Interior.Color), out string name) ? " [" + name + "]" : " [fill " + cell.Interior.Color + "]";
                    // Each cell is padded to 18 characters; longer values are printed in full,
                    // which shifts the columns after them.
                    return (Convert.ToString(cell.Value2, CultureInfo.InvariantCulture) + band).PadRight(18);
                });
                // The row number is right-aligned in two characters, followed by " hidden" or the
                // same width of spaces.
                Console.WriteLine($"  {row,2}{((bool)sheet.Rows[row].Hidden ? " hidden" : "       ")} | {string.Join("| ", cells)}");
            }

            // Only a string is shown as the status text; any other value means Excel's default
            // status bar.
            object statusBar = host.Application.StatusBar;
            Console.WriteLine("  status bar: " + (statusBar is string text ? text : "(Excel's own)"));
            // Pressed toggles appear in the order of Toggles, or "none" if none is pressed.
            Console.WriteLine("  pressed: " + string.Join(", ", Toggles.Where(host.IsPressed).DefaultIfEmpty("none")));
        }
    }
}
