using QuariDor.Utils.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariDor.Domain.Rows
{
    public class RowBlock
    {
        /// <summary>
        /// The first row in the block (inclusive)
        /// </summary>
        public int StartRow { get; }

        /// <summary>
        /// The last row in the block (inclusive)
        /// </summary>
        public int EndRow { get; }

        public RowBlock(int startRow, int endRow)
        {
            // Rows are 1-based, so zero or negative starts are rejected.
            if (startRow <= 0)
                throw new ArgumentOutOfRangeException(nameof(startRow), "Row index must be greater than zero.");

            if (endRow < startRow)
                throw new ArgumentOutOfRangeException(nameof(endRow), "End row cannot be less than start row.");

            StartRow = startRow;
            EndRow = endRow;
        }
    }

    /// <summary>
    /// Turns a set of row numbers into the fewest inclusive runs, e.g. {7, 3, 4, 5, 9} gives [3-5],
    /// [7-7], [9-9].
    /// </summary>
    public class RowBlockCollapser
    {
        /// <summary>
        ///  Collapses rows into contiguous blocks. Rows need not be passed in sorted.
        ///  If the __rowsToHide__ hashset is empty, an empty array (not a null) is returned.
        /// </summary>
        /// <param name="rowsToHide"></param>
        /// <returns></returns>
        public static IReadOnlyList<RowBlock> CollapseIntoContiguousRowBlocks(HashSet<int> rowsToHide)
        {
            // A null set throws rather than producing an empty list.
            rowsToHide.IfNullThrowArgumentNullException();

            if (rowsToHide.Count == 0)
                return Array.Empty<RowBlock>();

            // Sorting a copy leaves the caller's set untouched and lets a single pass find runs.
            var sortedRows = rowsToHide.ToList();
            sortedRows.Sort();

            var result = new List<RowBlock>();

            int currentStart = sortedRows[0];
            int currentEnd = sortedRows[0];

            for (int i = 1; i < sortedRows.Count; i++)
            {
                int row = sortedRows[i];

                // Rows are distinct because they come from a set, so each next row is either
                // adjacent or past a gap.
                if (row == currentEnd + 1)
                {
                    // contiguous → extend current block
                    currentEnd = row;
                }
                else
                {
                    // gap detected → close current block
                    result.Add(new RowBlock(currentStart, currentEnd));

                    // start new block
                    currentStart = row;
                    currentEnd = row;
                }
            }

            // add final block
            result.Add(new RowBlock(currentStart, currentEnd));

            // Any row of zero or less reaches the RowBlock constructor and throws there.
            return result;
        }
    }
}
