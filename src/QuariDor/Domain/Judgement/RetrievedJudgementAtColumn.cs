using QuariDor.Domain.Judgement.Request;
using QuariDor.Utils;
using QuariDor.Utils.Extensions;

using System;

namespace QuariDor.Domain.Judgement
{
    public sealed class RetrievedJudgementAtColumn
    {
        public int ColumnIndex { get; }

        public int RowIndex { get; }

        public IJudgementRequest JudgementRequest { get; }

        public RetrievedJudgementAtColumn(int columnIndex, int rowIndex, IJudgementRequest judgementRequest)
        {
            // Null requests are rejected before the index checks run.
            judgementRequest.IfNullThrowArgumentNullException();

            // r = 0 probably header name or other column label, it's not valid for criteria evaluation.
            // r = 1 allowed (actual cell value)
            if (columnIndex < 1)
                throw new ArgumentOutOfRangeException(nameof(columnIndex));

            // Row 0 is refused as it is taken to be a header or label; row 1 is the first
            // evaluable cell.
            if (rowIndex < 1)
                throw new ArgumentOutOfRangeException(nameof(rowIndex));

            ColumnIndex = columnIndex;
            RowIndex = rowIndex;
            JudgementRequest = judgementRequest;
        }
    }
}
