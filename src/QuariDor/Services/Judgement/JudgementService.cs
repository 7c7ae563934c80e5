/*
 * Colours worksheet columns by judgement band and records the rule used for each column. To apply
 * a judgement, each selected column is read from firstRow to its last used row. Consecutive rows
 * with the same band are merged into fill blocks, which go to the formatter, and then the rule is
 * stored through the persistence service. To remove a judgement, the fill from firstRow to the
 * last used row is cleared and the stored rule is dropped. Both public methods share the three
 * dependencies injected in the constructor.
 */
using System;
using System.Collections.Generic;
using QuariDor.Domain.Column;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Master.Context.Frozen;
using QuariDor.Repositories.Column;
using QuariDor.Repositories.Column.Formatter;
using QuariDor.Services.Persistence;
using QuariDor.Utils;
using QuariDor.Utils.Extensions;

namespace QuariDor.Services.Judgement
{
    /// <summary>
    /// Service for handling judgement-related operations, such as applying quaridor to columns.
    /// </summary>
    public sealed partial class JudgementService : IJudgementService
    {
        private readonly IExcelColumnRepository _columnRepository;
        private readonly IPersistenceService _persistenceService;
        private readonly IExcelColumnFormatterRepository _formatter;

        /// <summary>
        /// Initializes a new instance of the <see cref="JudgementService"/> class.
        /// </summary>
        /// <param name="columnRepository">The column repository used for accessing Excel column data.</param>
        /// <param name="persistenceService">The persistence service used for storing judgement rules.</param>
        /// <param name="formatter">The Excel column formatter repository used for applying fill colors.</param>
        public JudgementService(IExcelColumnRepository columnRepository,
                                IPersistenceService persistenceService,
                                IExcelColumnFormatterRepository formatter)
        {
            columnRepository.IfNullThrowArgumentNullException();
            persistenceService.IfNullThrowArgumentNullException();
            formatter.IfNullThrowArgumentNullException();

            _columnRepository = columnRepository;
            _persistenceService = persistenceService;
            _formatter = formatter;
        }

        /// <inheritdoc />
        public void ApplyJudgementToColumn(IFrozenContext frozenContext, IJudgementRequest? request, List<int> selectedColumnIndexes, int firstRow)
        {
            frozenContext.IfNullThrowArgumentNullException();
            // The request is checked here, which is why it is passed to BuildBlocks with the
            // null-forgiving operator.
            request.IfNullThrowArgumentNullException();

            var activeWorksheet = frozenContext.GetActiveWorksheet();

            foreach (var colIndex in selectedColumnIndexes)
            {
                var lastRow = _columnRepository.GetLastUsedRowInColumn(activeWorksheet, colIndex);
                // A column with no used rows, or whose data ends above firstRow, is skipped and no
                // rule is stored for it; for example firstRow 5 with lastRow 3 is skipped.
                if (lastRow == 0 || lastRow < firstRow)
                {
                    continue;
                }

                var columnData = _columnRepository.ReadColumn(activeWorksheet, colIndex, firstRow, lastRow);
                // The FirstRow reported by the read is passed on, so block rows are sheet rows
                // counted from where the read range actually starts.
                var blocks = BuildBlocks(request!, columnData.Values!, columnData.FirstRow);
                _formatter.ApplyFillByBlocks(activeWorksheet, colIndex, blocks);

                // store values
                _persistenceService.StoreColumnJudgementRule(frozenContext, request, colIndex, firstRow);
            }
        }

        /// <inheritdoc />
        public void RemoveJudgementFromColumn(IFrozenContext frozenContext, int columnIndex, int firstRow)
        {
            frozenContext.IfNullThrowArgumentNullException();

            var activeWorksheet = frozenContext.GetActiveWorksheet();

            var lastUsedRow = _columnRepository.GetLastUsedRowInColumn(activeWorksheet, columnIndex);
            // If the data ends above firstRow there is nothing to clear, but the stored rule is
            // still removed below.
            if (lastUsedRow >= firstRow)
            {
                var clearBlock = new List<FillBlock>
                {
                    FillBlock.Clear(firstRow, lastUsedRow)
                };
                _formatter.ApplyFillByBlocks(activeWorksheet, columnIndex, clearBlock);
            }

            _persistenceService.RemoveJudgementFromColumn(frozenContext, columnIndex);
        }

        /// <summary>
        /// Builds the list of fill blocks based on the judgement request and the evaluated values.
        /// </summary>
        private static List<FillBlock> BuildBlocks(IJudgementRequest req, object?[,] values, int firstRow)
        {
            if (values is null)
            {
                throw new ArgumentNullException(nameof(values));
            }

            var blocks = new List<FillBlock>(256);

            // The array bounds are read rather than assumed, so both 0-based and 1-based arrays
            // work; only the first column (lbCol) is evaluated.
            var lbRow = values.GetLowerBound(0);
            var ubRow = values.GetUpperBound(0);
            var lbCol = values.GetLowerBound(1);

            var rows = ubRow - lbRow + 1;
            // An empty array yields no blocks, so the formatter is given an empty list.
            if (rows <= 0)
            {
                return blocks;
            }

            // Run-length grouping: the band of the first value opens the first block.
            var currentBand = req.Evaluate(values[lbRow, lbCol]);
            var blockStartRow = firstRow;

            for (var i = lbRow + 1; i <= ubRow; i++)
            {
                var band = req.Evaluate(values[i, lbCol]);
                if (band != currentBand)
                {
                    // With firstRow 10, lbRow 1 and bands A, A, B, the change at i=3 gives endRow
                    // 10+(3-1-1)=11, closing block A at rows 10 to 11, and the next block starts
                    // at row 12.
                    var endRow = firstRow + (i - lbRow - 1);
                    blocks.Add(CreateBlock(req, currentBand, blockStartRow, endRow));
                    currentBand = band;
                    blockStartRow = firstRow + (i - lbRow);
                }
            }

            // add last block
            var finalEndRow = firstRow + (rows - 1);
            // The open run is closed here: in the example, finalEndRow is 10+(3-1)=12, so block B
            // covers row 12 alone.
            blocks.Add(CreateBlock(req, currentBand, blockStartRow, finalEndRow));

            return blocks;
        }

        private static FillBlock CreateBlock(IJudgementRequest req, Band band, int startRow, int endRow)
        {
            // None and Empty bands get no colour; their rows are cleared so any earlier fill is
            // removed.
            if (band == Band.None || band == Band.Empty)
            {
                return FillBlock.Clear(startRow, endRow);
            }

            // The request gives an ARGB colour for the band, which is converted to the OLE integer
            // form that the formatter takes.
            var colorArgb = ColorUtils.ArgbUintToOleInt(req.GetColor(band));
            return FillBlock.Solid(startRow, endRow, colorArgb);
        }
    }
}
