using System.Collections.Generic;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Master.Context.Frozen;

namespace QuariDor.Services.Judgement
{
    /// <summary>
    /// Service for handling judgement-related operations, such as applying quaridor to columns.
    /// </summary>
    public interface IJudgementService
    {
        /// <summary>
        /// Applies the specified quaridor to the given column indexes starting from the specified first row.
        /// </summary>
        /// <param name="frozenContext">The frozen window context in which the operation is performed.</param>
        /// <param name="request">The judgement request containing the quaridor settings.</param>
        /// <param name="selectedColumnIndexes">The list of column indexes to which the quaridor should be applied.</param>
        /// <param name="firstRow">The first row from which the quaridor should be applied.</param>
        void ApplyJudgementToColumn(IFrozenContext frozenContext, IJudgementRequest? request, List<int> selectedColumnIndexes, int firstRow);

        /// <summary>
        /// Removes the quaridor from the specified column.
        /// </summary>
        /// <param name="frozenContext">The frozen window context in which the operation is performed.</param>
        /// <param name="columnIndex">The column index from which to remove the quaridor.</param>
        /// <param name="firstRow">The first row from which the quaridor should be applied.</param>
        void RemoveJudgementFromColumn(IFrozenContext frozenContext, int columnIndex, int firstRow);
    }
}
