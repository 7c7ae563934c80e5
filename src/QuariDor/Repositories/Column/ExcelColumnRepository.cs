/*
 * Reads one worksheet column through Excel interop. GetLastUsedRowInColumn finds the bottom
 * populated row of a column, and ReadColumn pulls a span of rows from that column in a single
 * Value2 call, pairing the values with the span's first row. GetActiveWorksheetName returns the
 * sheet name, or an empty string for a null sheet. Each Range obtained is passed to
 * Com.FinalRelease in a finally block, so it is released even when an interop call throws.
 */
using QuariDor.Domain.Column;
using QuariDor.Utils;
using Microsoft.Office.Interop.Excel;

namespace QuariDor.Repositories.Column
{
    public sealed class ExcelColumnRepository : IExcelColumnRepository
    {
        public string GetActiveWorksheetName(Worksheet sheet)
        {
            if (sheet == null)
            {
                return string.Empty;
            }

            return sheet.Name;
        }

        /// <summary>
        /// Reads rows firstRow to lastRow of the 1-based column; a single cell is wrapped so the
        /// values always come as a 2-D array.
        /// </summary>
        public ExcelColumnData ReadColumn(Worksheet sheet, int columnIndex, int firstRow, int lastRow)
        {
            Microsoft.Office.Interop.Excel.Range range = null;

            try
            {
                range = sheet.Range[sheet.Cells[firstRow, columnIndex], sheet.Cells[lastRow, columnIndex]];
                object value = range.Value2;

                // When firstRow equals lastRow, Value2 returns a bare scalar instead of an
                // object[,], or null for an empty cell. In that case the as-cast yields null and
                // the value is wrapped as a 1×1 array.
                return new ExcelColumnData(value as object[,] ?? new object[,] { { value } }, firstRow);
            }
            finally
            {
                Com.FinalRelease(ref range);
            }
        }

        public int GetLastUsedRowInColumn(Worksheet sheet, int columnIndex)
        {
            Microsoft.Office.Interop.Excel.Range column = null;
            Microsoft.Office.Interop.Excel.Range firstCell = null;
            Microsoft.Office.Interop.Excel.Range found = null;

            try
            {
                column = sheet.Columns[columnIndex];
                firstCell = sheet.Cells[1, columnIndex];

                // Searching backwards from row 1 wraps round to the bottom of the column, so the
                // first hit is the last non-empty cell. xlFormulas also counts formula cells that
                // display blank. An empty column gives null here, and 0 is returned.
                found = column.Find(
                    What: "*",
                    After: firstCell,
                    LookIn: XlFindLookIn.xlFormulas,
                    LookAt: XlLookAt.xlPart,
                    SearchOrder: XlSearchOrder.xlByRows,
                    SearchDirection: XlSearchDirection.xlPrevious,
                    MatchCase: false,
                    SearchFormat: false);

                return found != null ? found.Row : 0;
            }
            finally
            {
                Com.FinalRelease(ref found);
                Com.FinalRelease(ref firstCell);
                Com.FinalRelease(ref column);
            }
        }
    }
}
