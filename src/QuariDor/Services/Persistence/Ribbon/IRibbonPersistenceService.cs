using System.Collections.Generic;
using QuariDor.Domain.Judgement;
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Services.Persistence.Ribbon
{
    /// <summary>
    /// Service for persisting and retrieving ribbon settings across sessions.
    /// </summary>
    public interface IRibbonPersistenceService
    {
        /// <summary>
        /// Retrieves the currently hidden quaridor for the active workbook and sheet context.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        /// <returns>A set of hidden quaridor for the current workbook and sheet.</returns>
        HashSet<Band> GetHiddenBandsForCurrentWorkbookAndSheet(IFrozenContext frozenContext);

        /// <summary>
        /// Stores the specified hidden quaridor for the current workbook and sheet.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        /// <param name="bands">The collection of hidden quaridor to store for the current workbook and sheet.</param>
        void StoreHiddenBandsForCurrentWorkbookAndSheet(IFrozenContext frozenContext, IReadOnlyCollection<Band> bands);

        /// <summary>
        /// Clears the stored hidden quaridor for the current workbook and sheet.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        void ClearHiddenBandsForCurrentWorkbookAndSheet(IFrozenContext frozenContext);
    }
}
