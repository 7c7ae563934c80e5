/*
 * Shows or hides worksheet rows through Excel interop by setting Hidden on whole-row ranges.
 * UnhideAllRows acts on every row of the sheet at once, while HideRows hides one contiguous span.
 * Each Range is released with Com.FinalRelease in a finally block.
 */
using QuariDor.Utils;
using Microsoft.Office.Interop.Excel;
using System;

namespace QuariDor.Repositories.RowVisibility
{
    public class RowVisibilityRepository : IRowVisibilityRepository
    {
        public void UnhideAllRows(Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            if (worksheet == null)
                throw new ArgumentNullException(nameof(worksheet));

            Microsoft.Office.Interop.Excel.Range rows = null;
            Microsoft.Office.Interop.Excel.Range entireRows = null;

            try
            {
                // A sheet with protected contents is left as it is, and no error is raised.
                if (worksheet.ProtectContents)
                    return;

                rows = worksheet.Rows;
                entireRows = rows.EntireRow;

                entireRows.Hidden = false;
            }
            finally
            {
                Com.FinalRelease(ref entireRows);
                Com.FinalRelease(ref rows);
            }
        }

       public void HideRows(Workbook workbook, Worksheet worksheet, int startRow, int endRow )
        {
            if (workbook == null || worksheet == null)
            {
                throw new ArgumentNullException("workbook or worksheet are null");
            }

            // Only the lower bound and the order of the two rows are checked. startRow equal to
            // endRow hides a single row.
            if (  startRow <= 0 || endRow < startRow )
            {
                throw new ArgumentOutOfRangeException( "startRow is <= 0 or endRow < startRow");
            }

            Microsoft.Office.Interop.Excel.Range ranges = null; 
            Microsoft.Office.Interop.Excel.Range entireRows = null;


            try
            {
                // The span is addressed as a "start:end" string. startRow 5 and endRow 9 give
                // "5:9", which covers rows 5 to 9 inclusive.
                ranges = worksheet.Rows[$"{startRow}:{endRow}"];

                // Hide the entire rows explicitly
                entireRows = ranges.EntireRow;
                entireRows.Hidden = true;
            }
            finally
            {
                Com.FinalRelease(ref entireRows);
                Com.FinalRelease(ref ranges);
            }


        }
    }
}
