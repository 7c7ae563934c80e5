using Microsoft.Office.Interop.Excel;
using QuariDor.Domain.Sheet;
using QuariDor.Utils;
using System.Collections.Generic;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace QuariDor.Repositories.HeaderRepository {
    /// <summary>
    /// Two overloads exist: one takes an explicit header row, the other leaves the choice of row to
    /// the implementation.
    /// </summary>
    public interface IHeaderRepository {
        /// <summary>
        /// Retrieves all column headers from the specified worksheet.
        /// </summary>
        /// <param name="sheet">The worksheet to read headers from.</param>
        /// <returns>A sequence of sheet column headers.</returns>
        IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(Worksheet sheet);

        /// <summary>
        /// Retrieves all column headers from the specified worksheet.
        /// </summary>
        /// <param name="sheet">The worksheet to read headers from.</param>
        /// <param name="row">The row number to read headers from.</param>
        /// <returns>A sequence of sheet column headers.</returns>
        IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(Worksheet sheet, int row);
    }
}
