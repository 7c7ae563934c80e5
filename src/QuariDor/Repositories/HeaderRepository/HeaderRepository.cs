/*
 * Extracts column headers from an Excel worksheet via interop. When no header row is given,
 * FindHeaderRowIndexOrThrow scans a few rows from the top of the used range for the first row with
 * two neighbouring text cells; any failure there produces an empty list. InnerGetHeaders then
 * turns each non-blank cell of the chosen row into a header carrying its text, 1-based column, row
 * and a snake_case key from GenerateKey. Find-based helpers locate the last used row and column,
 * and every Range taken from the sheet is passed to Com.FinalRelease in a finally block.
 */
using QuariDor.Domain.Sheet;
using QuariDor.Utils;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace QuariDor.Repositories.HeaderRepository
{
    // ========================================================================
    //  HeaderRepository
    // ------------------------------------------------------------------------
    //  Implementation that works with Microsoft.Office.Interop.Excel.Worksheet
    // ========================================================================
    public sealed partial class HeaderRepository : IHeaderRepository
    {
        /// <summary>
        /// Upper bound on the number of rows scanned for a header row, counted from the first row
        /// of the used range.
        /// </summary>
        private const int DefaultMaxScanRows = 10;

        public HeaderRepository()
        {
        }

        public IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(Worksheet sheet, int headerRowIndex)
        {
            return InnerGetHeaders(sheet, headerRowIndex);
        }

        public IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(Worksheet sheet)
        {


            int headerRow;
            // Any exception from the search is swallowed and turned into an empty result,
            // including the ones for an empty sheet or no qualifying row. Exceptions from
            // InnerGetHeaders below are not caught.
            try
            {
                headerRow = FindHeaderRowIndexOrThrow(sheet, DefaultMaxScanRows);
            }
            catch
            {
                return Array.Empty<JBSheetColumnHeader>();
            }

            return InnerGetHeaders(sheet, headerRow);
        }

        /// <summary>
        /// Finds the columnHeader row within the first N rows of the worksheet.
        /// A row is considered a columnHeader candidate if it has >= 2 adjacent non-empty text cells.
        /// </summary>
        private static int FindHeaderRowIndexOrThrow(Microsoft.Office.Interop.Excel.Worksheet worksheet, int maxScanRows)
        {
            if (worksheet == null) throw new ArgumentNullException(nameof(worksheet));
            if (maxScanRows < 1) throw new ArgumentOutOfRangeException(nameof(maxScanRows));

            string sheetName = null;
            // The name is used only to enrich the final error message, so a failure while reading
            // it is ignored.
            try { sheetName = worksheet.Name; } catch { sheetName = null; }

            int lastUsedRow = GetLastUsedRow(worksheet);
            // Find returns no cell on a sheet with no content, and GetLastUsedRow reports that as
            // 0.
            if (lastUsedRow <= 0)
            {
                throw new InvalidOperationException("Could not determine columnHeader row because the worksheet appears empty.");
            }

            int firstRow = 1;
            Microsoft.Office.Interop.Excel.Range usedRange = null;
            try
            {
                usedRange = worksheet.UsedRange;
                // UsedRange can begin below row 1 when the leading rows are empty, so the scan
                // starts at its first row. Any interop failure here falls back to row 1.
                firstRow = Math.Max(1, (usedRange != null) ? usedRange.Row : 1);
            }
            catch
            {
                firstRow = 1;
            }
            finally
            {
                Com.FinalRelease(ref usedRange);
            }

            // Example: the used range starts at row 3, the last used row is 50 and maxScanRows is
            // 10, so rows 3 through 12 are checked. If the last used row were 7, only rows 3
            // through 7 would be checked.
            int lastRowToScan = Math.Min(lastUsedRow, firstRow + maxScanRows - 1);
            int lastUsedCol = GetLastUsedColumn(worksheet);
            // Reads per row are capped at 200 cells. If no last column is found, 200 is used.
            int maxColsToScan = lastUsedCol > 0 ? Math.Min(lastUsedCol, 200) : 200;

            for (int r = firstRow; r <= lastRowToScan; r++)
            {
                if (RowHasTwoOrMoreAdjacentNonEmptyTextCells(worksheet, r, maxColsToScan))
                    return r;
            }

            string where = sheetName != null ? (" (Worksheet: '" + sheetName + "')") : string.Empty;
            throw new InvalidOperationException("Could not determine columnHeader row. Searched rows " + firstRow + ".." + lastRowToScan + "." + where);
        }

        /// <summary>
        /// One header per non-blank cell of the row, up to the row's last used column.
        /// </summary>
        private static IReadOnlyList<JBSheetColumnHeader> InnerGetHeaders(Microsoft.Office.Interop.Excel.Worksheet worksheet, int row)
        {
            var headers = new List<JBSheetColumnHeader>();
            // A row with no content gives 0 here, so the loop does not run and an empty list is
            // returned.
            int lastColumn = GetLastUsedColumnInRow(worksheet, row);

            for (int column = 1; column <= lastColumn; column++)
            {
                Microsoft.Office.Interop.Excel.Range cell = null;

                try
                {
                    cell = worksheet.Cells[row, column];
                    string text = ConvertToHeaderText(cell.Value2);

                    // Blank cells are skipped but later columns are still read, so ColumnIndex
                    // keeps the sheet's true column and gaps are preserved. For example, headers
                    // in columns A and C get indices 1 and 3.
                    if (string.IsNullOrWhiteSpace(text))
                        continue;

                    // Keys are not made unique here, so "First Name" and "First-Name" both get the
                    // key "first_name".
                    headers.Add(new JBSheetColumnHeader { Name = text, ColumnIndex = column, JBKey = GenerateKey(text), Row = row });
                }
                finally
                {
                    Com.FinalRelease(ref cell);
                }
            }

            return headers;
        }

        /// <summary>
        /// True when two neighbouring cells among the first maxCols of the row both hold text.
        /// </summary>
        private static bool RowHasTwoOrMoreAdjacentNonEmptyTextCells(Microsoft.Office.Interop.Excel.Worksheet worksheet, int row, int maxCols)
        {
            bool previousIsText = false;

            for (int column = 1; column <= maxCols; column++)
            {
                Microsoft.Office.Interop.Excel.Range cell = null;

                try
                {
                    cell = worksheet.Cells[row, column];
                    // Only string values count. Numbers, dates and booleans in Value2 are not
                    // strings, and whitespace-only text counts as empty. Example: "Name", 42,
                    // "Age" fails because no two text cells touch, while "Name", "Age" succeeds at
                    // column 2.
                    bool isText = cell.Value2 is string text && !string.IsNullOrWhiteSpace(text);

                    if (isText && previousIsText)
                        return true;

                    // A non-text cell resets the run, so only text cells that sit directly next to
                    // each other qualify.
                    previousIsText = isText;
                }
                finally
                {
                    Com.FinalRelease(ref cell);
                }
            }

            return false;
        }

        // -------------------- Helper utilities --------------------

        /// <summary>
        /// Gets the last used row index in the worksheet (row number, 1-based).
        /// </summary>
        private static int GetLastUsedRow(Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            Microsoft.Office.Interop.Excel.Range cell1 = null;
            Microsoft.Office.Interop.Excel.Range found = null;

            try
            {
                cell1 = worksheet.Cells[1, 1];

                // Find searches beyond UsedRange, so it reflects the true last populated row.
                found = worksheet.Cells.Find(
                    What: "*",
                    After: cell1,
                    LookIn: XlFindLookIn.xlFormulas,
                    LookAt: XlLookAt.xlPart,
                    SearchOrder: XlSearchOrder.xlByRows,
                    SearchDirection: XlSearchDirection.xlPrevious,
                    MatchCase: false,
                    SearchFormat: false);

                // 0 means the sheet has no content at all. FindHeaderRowIndexOrThrow turns that
                // into an exception.
                return (found != null) ? found.Row : 0;
            }
            finally
            {
                Com.FinalRelease(ref found);
                Com.FinalRelease(ref cell1);
            }
        }

        /// <summary>
        /// Gets the last used column index in the worksheet (column number, 1-based).
        /// </summary>
        private static int GetLastUsedColumn(Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            Microsoft.Office.Interop.Excel.Range cell1 = null;
            Microsoft.Office.Interop.Excel.Range found = null;

            try
            {
                cell1 = worksheet.Cells[1, 1];

                // This uses the same backward search as GetLastUsedRow but ordered by columns, so
                // the hit lies in the rightmost populated column. It returns 0 when the sheet is
                // empty.
                found = worksheet.Cells.Find(
                    What: "*",
                    After: cell1,
                    LookIn: XlFindLookIn.xlFormulas,
                    LookAt: XlLookAt.xlPart,
                    SearchOrder: XlSearchOrder.xlByColumns,
                    SearchDirection: XlSearchDirection.xlPrevious,
                    MatchCase: false,
                    SearchFormat: false);

                return (found != null) ? found.Column : 0;
            }
            finally
            {
                Com.FinalRelease(ref found);
                Com.FinalRelease(ref cell1);
            }
        }

        /// <summary>
        /// Finds the rightmost non-empty cell of one row by searching backwards from the row's
        /// first cell, which wraps round to the row's end. Returns 0 for an empty row.
        /// </summary>
        private static int GetLastUsedColumnInRow(Microsoft.Office.Interop.Excel.Worksheet worksheet, int row)
        {
            Microsoft.Office.Interop.Excel.Range rowRange = null;
            Microsoft.Office.Interop.Excel.Range rowStart = null;
            Microsoft.Office.Interop.Excel.Range found = null;

            try
            {
                rowStart = worksheet.Cells[row, 1];
                rowRange = worksheet.Rows[row];

                found = rowRange.Find(
                    What: "*",
                    After: rowStart,
                    LookIn: XlFindLookIn.xlFormulas,
                    LookAt: XlLookAt.xlPart,
                    SearchOrder: XlSearchOrder.xlByColumns,
                    SearchDirection: XlSearchDirection.xlPrevious,
                    MatchCase: false,
                    SearchFormat: false);

                return (found != null) ? found.Column : 0;
            }
            finally
            {
                Com.FinalRelease(ref found);
                Com.FinalRelease(ref rowStart);
                Com.FinalRelease(ref rowRange);
            }
        }

        /// <summary>
        /// Produces header text from a cell's Value2. Null stays null and strings pass through
        /// unchanged. Other values are formatted with the invariant culture, so a numeric 42 stored
        /// as a double becomes "42".
        /// </summary>
        private static string ConvertToHeaderText(object value2)
        {
            if (value2 == null) return null;

            string s = value2 as string;
            if (s != null) return s;

            return Convert.ToString(value2, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Generates a stable snake_case key from header text.
        /// Example:
        ///  "AKA - Client"  -> "aka_client"
        /// </summary>
        private static string GenerateKey(string headerText)
        {
            // Whitespace-only text yields null, although InnerGetHeaders has already skipped such
            // cells.
            if (string.IsNullOrWhiteSpace(headerText)) return null;

            // Example: "  R&D / Costs (EUR) " becomes "r&d / costs (eur)", then "r and d / costs
            // (eur)". The separator runs then become underscores, giving "r_and_d_costs_eur_", and
            // the trim leaves "r_and_d_costs_eur".
            string s = headerText.Trim().ToLowerInvariant();

            // Normalize common separators
            s = s.Replace("&", " and ");

            // Convert runs of whitespace and common separator characters to underscores
            s = System.Text.RegularExpressions.Regex.Replace(s, @"[\s\/\-\.\(\)\[\]\{\}:]+", "_");

            // Collapse multiple underscores
            s = System.Text.RegularExpressions.Regex.Replace(s, @"_+", "_");

            // Trim underscores from ends
            s = s.Trim('_');

            // Ensure we never return empty
            if (s.Length == 0) s = "col";

            // Cap length to keep keys manageable
            if (s.Length > 60) s = s.Substring(0, 60);

            // Text made only of separators, such as "---", ends up as "col". Characters outside
            // the separator set, such as '#' or '%', are kept in the key.
            return s;
        }
    }
}
