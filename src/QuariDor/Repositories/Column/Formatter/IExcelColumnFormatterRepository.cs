using Microsoft.Office.Interop.Excel;
using QuariDor.Domain.Column;
using QuariDor.Utils;
using System.Collections.Generic;

namespace QuariDor.Repositories.Column.Formatter {
    /// <summary>
    /// Colours are written block by block, one call per contiguous run, rather than per cell.
    /// </summary>
    public interface IExcelColumnFormatterRepository {
        /// <summary>
        /// Applies fill colors to a column based on contiguous fill blocks.
        /// </summary>
        /// <param name="sheet">The worksheet where the column is located.</param>
        /// <param name="columnIndex">The 1-based index of the column.</param>
        /// <param name="blocks">The fill blocks to apply.</param>
        void ApplyFillByBlocks(Worksheet sheet, int columnIndex, IReadOnlyList<FillBlock> blocks);
    }
}
