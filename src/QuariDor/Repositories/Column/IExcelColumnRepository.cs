using Microsoft.Office.Interop.Excel;
using QuariDor.Domain.Column;
using QuariDor.Utils;
using System.Linq;

namespace QuariDor.Repositories.Column {
    /// <summary>
    /// Column indexes and rows are both 1-based, as Excel counts them.
    /// </summary>
    public interface IExcelColumnRepository {
        /// <summary>
        /// Reads column data from the specified worksheet within the given row range.
        /// </summary>
        /// <param name="sheet">The worksheet to read from.</param>
        /// <param name="columnIndex">The 1-based index of the column to read.</param>
        /// <param name="firstRow">The first row to read (1-based).</param>
        /// <param name="lastRow">The last row to read (1-based, inclusive).</param>
        /// <returns>The column data with cell fill colors.</returns>
        ExcelColumnData ReadColumn(Worksheet sheet, int columnIndex, int firstRow, int lastRow);

        /// <summary>
        /// Gets the name of the specified worksheet.
        /// </summary>
        /// <param name="sheet">The worksheet to get the name from.</param>
        /// <returns>The name of the worksheet.</returns>
        string GetActiveWorksheetName(Worksheet sheet);

        /// <summary>
        /// Gets the last used row number in the specified column on a worksheet.
        /// </summary>
        /// <param name="sheet">The worksheet to check.</param>
        /// <param name="columnIndex">1-based column index.</param>
        /// <returns>The last used row number in the column (1-based). Returns 0 if none.</returns>
        int GetLastUsedRowInColumn(Worksheet sheet, int columnIndex);
    }
}
