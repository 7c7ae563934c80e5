using System.Collections.Generic;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Services.Persistence
{
    /// <summary>
    /// Service for persisting and retrieving quaridor settings for the workbook and sheet.
    /// </summary>
    public interface IPersistenceService
    {
        /// <summary>
        /// Tries to get the judgement rule for the specified column, if any exists.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        /// <param name="columnIndex">The column index for which to retrieve the judgement rule.</param>
        /// <returns>The judgement request for the specified column, or null if no rule exists.</returns>
        IJudgementRequest? TryGetJudgementAtColumn(IFrozenContext frozenContext, int columnIndex);

        /// <summary>
        /// Gets all quaridor for the current workbook and active sheet.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        /// <returns>A read-only list of retrieved judgements at columns for the current workbook and sheet.</returns>
        IReadOnlyList<RetrievedJudgementAtColumn> GetAllJudgementsForCurrentWorkbookAndSheet(IFrozenContext frozenContext);

        /// <summary>
        /// Stores the judgement rule for the specified column.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        /// <param name="req">The judgement request containing the quaridor settings.</param>
        /// <param name="columnIndex">The column index at which to store the judgement rule.</param>
        /// <param name="rowIndex">The row index at which the quaridor will be applied.</param>
        void StoreColumnJudgementRule(IFrozenContext frozenContext, IJudgementRequest? req, int columnIndex, int rowIndex);

        /// <summary>
        /// Removes the judgement rule from the specified column.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        /// <param name="columnIndex">The column index from which to remove the judgement rule.</param>
        void RemoveJudgementFromColumn(IFrozenContext frozenContext, int columnIndex);

        /// <summary>
        /// Refreshes the judgement indicators in the sheet based on stored settings.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        void RefreshIndicators(IFrozenContext frozenContext);

        /// <summary>
        /// Cleans up orphaned column settings that are no longer relevant.
        /// </summary>
        /// <param name="frozenContext">The frozen window context containing the workbook and sheet information.</param>
        void CleanOrphanedColumns(IFrozenContext frozenContext);
    }
}
