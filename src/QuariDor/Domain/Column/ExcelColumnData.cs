/*
 * Holds a two-dimensional block of column cell values with the worksheet row where it starts.
 */
namespace QuariDor.Domain.Column
{
    public sealed class ExcelColumnData
    {
        public object[,] Values { get; }
        public int RowCount { get; }
        public int FirstRow { get; }

        public ExcelColumnData(object[,] values, int firstRow)
        {
            Values = values;
            // Row count comes from the array's first dimension.
            RowCount = values.GetLength(0);
            FirstRow = firstRow;
        }
    }
}
