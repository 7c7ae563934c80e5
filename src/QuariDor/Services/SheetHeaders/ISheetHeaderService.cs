using System.Collections.Generic;
using QuariDor.Domain.Sheet;
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Services.SheetHeaders
{
    /// <summary>
    /// Service for managing sheet headers.
    /// </summary>
    public interface ISheetHeaderService
    {
        /// <summary>
        /// Gets the column headers from the specified frozen window context.
        /// The header row is determined by the data offset configured in the settings.
        /// </summary>
        /// <param name="frozenContext">The frozen window context to retrieve column headers from.</param>
        /// <returns>A read-only list of sheet column headers.</returns>
        IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(IFrozenContext frozenContext);

        /// <summary>
        /// Gets the column headers from the specified frozen window context.
        /// </summary>
        /// <param name="frozenContext">The frozen window context to retrieve column headers from.</param>
        /// <param name="headerRowIndex">The row index where headers are located.</param>
        /// <returns>A read-only list of sheet column headers.</returns>
        IReadOnlyList<JBSheetColumnHeader> GetColumnHeaders(IFrozenContext frozenContext, int headerRowIndex);
    }
}
