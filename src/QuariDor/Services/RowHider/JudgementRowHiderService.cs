/*
 * Hides worksheet rows whose cells fall into selected bands according to the stored judgement
 * rules. ApplyHiddenBands first unhides every row. For each stored rule it then reads that rule's
 * column from the rule's start row down to the last used row, evaluates each cell into a band, and
 * collects the absolute row numbers to hide. Those rows are grouped into contiguous blocks, and
 * the repository hides each block in one call. ShowAllRows only unhides the active sheet.
 */
using System.Collections.Generic;
using System.Linq;

using Excel = Microsoft.Office.Interop.Excel;

using QuariDor.Domain.Judgement;
using QuariDor.Domain.Rows;
using QuariDor.Repositories.Column;
using QuariDor.Repositories.RowVisibility;
using QuariDor.Services.Persistence;
using QuariDor.Master.Context.Frozen;
using QuariDor.Utils.Extensions;

namespace QuariDor.Services.RowHider;

public partial class JudgementRowHiderService : IJudgementRowHiderService
{
    private readonly IRowVisibilityRepository _rowHiderRepository;
    private readonly IPersistenceService _persistenceService;
    private readonly IExcelColumnRepository _columnRepository;

    public JudgementRowHiderService(
        IPersistenceService persistenceService,
        IRowVisibilityRepository repository,
        IExcelColumnRepository columnRepository)
    {
        repository.IfNullThrowArgumentNullException();
        persistenceService.IfNullThrowArgumentNullException();
        columnRepository.IfNullThrowArgumentNullException();

        _rowHiderRepository = repository;
        _persistenceService = persistenceService;
        _columnRepository = columnRepository;
    }

    public void ShowAllRows(IFrozenContext frozenContext)
    {
        _rowHiderRepository.UnhideAllRows(frozenContext.GetActiveWorksheet());
    }

    /// <summary>
    /// Returns the number of distinct rows hidden. An empty band set returns 0 before anything is
    /// unhidden, while a sheet with no stored rules returns 0 after all rows have been unhidden.
    /// </summary>
    public int ApplyHiddenBands(IFrozenContext frozenWindowContext, ISet<Band> bandsToHide)
    {
        bandsToHide.IfNullThrowArgumentNullException();

        if (bandsToHide.Count == 0)
        {
            return 0;
        }

        // Unhiding first means the outcome depends only on the current bands, so rows hidden by an
        // earlier call with different bands are shown again.
        _rowHiderRepository.UnhideAllRows(frozenWindowContext.GetActiveWorksheet());

        IReadOnlyList<RetrievedJudgementAtColumn> judgements =
            _persistenceService.GetAllJudgementsForCurrentWorkbookAndSheet(frozenWindowContext);

        if (judgements == null || judgements.Count == 0)
        {
            return 0;
        }

        // A set is used so that a row matched by several rules is hidden and counted only once.
        var rowIndexesToHide = new HashSet<int>();

        var worksheet = frozenWindowContext.GetActiveWorksheet();
        var workbook = frozenWindowContext.GetActiveWorkbook();

        foreach (var persistedJudgement in judgements)
        {
            var rowIndex = persistedJudgement.RowIndex;
            var columnIndex = persistedJudgement.ColumnIndex;

            var lastUsedRowInColumn = _columnRepository.GetLastUsedRowInColumn(worksheet, columnIndex);
            // A column with no used rows, or whose data ends above the rule's start row, has
            // nothing to evaluate. For example, a rule that starts at row 5 in a column whose last
            // used row is 3 is skipped.
            if (lastUsedRowInColumn == 0 || lastUsedRowInColumn < rowIndex)
            {
                continue;
            }

            var columnData = _columnRepository.ReadColumn(worksheet, columnIndex, rowIndex, lastUsedRowInColumn);

            var values = columnData.Values;
            // The bounds are read from the array instead of assumed, so the loop works whatever
            // the lower bound is. Only the array's first column is evaluated.
            var firstRow = values.GetLowerBound(0);
            var lastRow = values.GetUpperBound(0);
            var firstCol = values.GetLowerBound(1);

            for (var row = firstRow; row <= lastRow; row++)
            {
                var cellValue = values[row, firstCol];

                var band = persistedJudgement.JudgementRequest.Evaluate(cellValue);

                if (bandsToHide.Contains(band))
                {
                    // Converts an array position into a sheet row. For example, with FirstRow 5,
                    // an array lower bound of 1 and array row 3, the result is 5 + (3 − 1) = 7.
                    var absoluteStartRow = columnData.FirstRow + (row - firstRow);
                    rowIndexesToHide.Add(absoluteStartRow);
                }
            }
        }

        if (rowIndexesToHide.Count == 0)
        {
            return 0;
        }

        // Grouping the rows into blocks gives one HideRows call per block instead of one per row.
        var rowBlocks = RowBlockCollapser.CollapseIntoContiguousRowBlocks(rowIndexesToHide);

        foreach (var rowBlock in rowBlocks)
        {
            _rowHiderRepository.HideRows(workbook, worksheet, rowBlock.StartRow, rowBlock.EndRow);
        }

        // The count is of rows, not of blocks hidden.
        return rowIndexesToHide.Count;
    }
}
