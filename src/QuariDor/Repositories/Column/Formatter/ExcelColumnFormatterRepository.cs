/*
 * Fills blocks of rows in one worksheet column, one COM range per block rather than per cell. Each
 * block covers StartRow to EndRow of the 1-based column. It is either cleared or given its
 * OleColor, and its Interior and Range are released before the next block.
 */
using QuariDor.Domain.Column;
using QuariDor.Utils;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace QuariDor.Repositories.Column.Formatter
{
    /// <summary>
    /// Implements IExcelColumnFormatterRepository, filling one range per block.
    /// </summary>
    public sealed class ExcelColumnFormatterRepository : IExcelColumnFormatterRepository {

        public ExcelColumnFormatterRepository()
        {
        }

        /// <summary>
        /// A solid block gets its colour; a clear block loses any fill it had.
        /// </summary>
        public void ApplyFillByBlocks(Worksheet sheet, int columnIndex, IReadOnlyList<FillBlock> blocks)
        {
            foreach (FillBlock block in blocks)
            {
                Range range = null;
                Interior interior = null;

                try
                {
                    range = sheet.Range[sheet.Cells[block.StartRow, columnIndex], sheet.Cells[block.EndRow, columnIndex]];
                    interior = range.Interior;

                    // A clear block sets the pattern to none; a solid block reads OleColor.Value,
                    // so it needs a colour set.
                    if (block.IsClearFill)
                        interior.Pattern = XlPattern.xlPatternNone;
                    else
                        interior.Color = block.OleColor.Value;
                }
                finally
                {
                    // The interior is released before the range it came from, even when a write
                    // throws.
                    Com.FinalRelease(ref interior);
                    Com.FinalRelease(ref range);
                }
            }
        }
            
    }
}
