using System.Collections.Generic;
using QuariDor.Domain.Judgement;
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Services.RowHider
{
    /// <summary>
    /// Service for hiding rows based on quaridor.
    /// </summary>
    public interface IJudgementRowHiderService
    {
        /// <summary>
        /// Applies hidden bands by hiding rows that match the specified bands.
        /// </summary>
        /// <param name="frozenWindowContext">The frozen window context containing the active worksheet.</param>
        /// <param name="bandsToHide">The quaridor whose rows should be hidden.</param>
        /// <returns>The number of rows hidden.</returns>
        int ApplyHiddenBands(IFrozenContext frozenWindowContext, ISet<Band> bandsToHide);

        /// <summary>
        /// Shows all hidden rows in the currently active worksheet.
        /// This operation is idempotent and has no side effect when there are no hidden rows.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the active worksheet.</param>
        void ShowAllRows(IFrozenContext frozenContext);
    }
}
