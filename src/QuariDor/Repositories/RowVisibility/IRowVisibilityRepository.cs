/*
 * Declares row visibility operations: unhiding every row of a worksheet, and hiding rows from a
 * start row to an end row.
 */
using QuariDor.Repositories.SpeedMode;
using QuariDor.Utils;
using System;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace QuariDor.Repositories.RowVisibility {
    public interface IRowVisibilityRepository {
        void UnhideAllRows(Worksheet worksheet);
        void HideRows(Workbook workbook, Worksheet worksheet, int startRow, int endRow);
    }
}
