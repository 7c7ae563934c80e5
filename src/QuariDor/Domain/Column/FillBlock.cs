namespace QuariDor.Domain.Column
{
    /// <summary>
    /// Describes a contiguous block of rows that should all be filled
    /// with the same color. If OleColor is null, the block is considered
    /// the result of a band with the request type of empty, and clear the fill if any.
    /// </summary>
    public sealed class FillBlock
    {
        /// <summary>
        /// First row (inclusive).
        /// </summary>
        public int StartRow { get; }

        /// <summary>
        /// Last row (inclusive).
        /// </summary>
        public int EndRow { get; }

        /// <summary>
        /// Excel OLE color (0xBBGGRR). If null, this block is a "clear fill" block.
        /// </summary>
        public int? OleColor { get; }

        /// <summary>
        /// A null colour means the block's fill is cleared rather than painted.
        /// </summary>
        public bool IsClearFill => !OleColor.HasValue;

        /// <summary>
        /// Rows are not validated here, unlike RowBlock; callers keep start at or below end.
        /// </summary>
        public FillBlock(int startRow, int endRow, int? oleColor)
        {
            StartRow = startRow;
            EndRow = endRow;
            OleColor = oleColor;
        }

        public static FillBlock Clear(int startRow, int endRow)
            => new FillBlock(startRow, endRow, null);

        public static FillBlock Solid(int startRow, int endRow, int oleColor)
            => new FillBlock(startRow, endRow, oleColor);
    }
}
