/*
 * Tests how rows to hide are grouped into runs, that a row matched by two judged columns is hidden
 * and counted once, and how HeaderRepository finds the header row and builds keys from header
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Rows;
using QuariDor.Repositories.HeaderRepository;
using QuariDor.Services.RowHider;
using QuariDor.UI.ViewModels.XamlHost;
using Xunit;
using static QuariDor.Tests.AddIn;

namespace QuariDor.Tests
{
    /// <summary>
    /// Which rows get hidden, and which row holds the headers.
    /// </summary>
    public class RowAndHeaderRuleTests
    {
        [Fact]
        public void RowsCollapseIntoTheFewestRunsInOrder()
        {
            // The input is unordered; 3, 4 and 5 join into one run, while 7 and 9 each stay alone.
            var blocks = RowBlockCollapser.CollapseIntoContiguousRowBlocks(new HashSet<int> { 7, 3, 4, 5, 9 });

            Assert.Equal(new[] { (3, 5), (7, 7), (9, 9) }, blocks.Select(block => (block.StartRow, block.EndRow)));
            Assert.Empty(RowBlockCollapser.CollapseIntoContiguousRowBlocks(new HashSet<int>()));
            Assert.Throws<ArgumentNullException>(() => RowBlockCollapser.CollapseIntoContiguousRowBlocks(null));
            // Row numbers start at 1, so 0 is refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => RowBlockCollapser.CollapseIntoContiguousRowBlocks(new HashSet<int> { 0, 1 }));
        }

        [Fact]
        public void ARowMatchedByTwoRulesIsHiddenAndCountedOnce()
        {
            var sheet = NewSheet(
                new object[] { "A", "B" },
                new object[] { 35.0, 35.0 },
                new object[] { 1.0, 1.0 },
                new object[] { 1.0, 35.0 });
            Select(sheet, 1, 1, 2);
            ((ActionPaneController)Host.AutomationObject).ApplyJudgement(Measured(JudgementKind.Performance, 30, 20, 10));

            // With cutoffs 30, 20 and 10, row 3 is Poor in both columns and row 4 only in A; the
            // count is 2 because row 3 counts once.
            int hidden = Resolve<IJudgementRowHiderService>().ApplyHiddenBands(CurrentWindow.CaptureFrozenContext(), new HashSet<Band> { Band.Poor });

            Assert.Equal(2, hidden);
            Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(1, 4).Select(row => IsHidden(sheet, row)));
        }

        [Fact]
        public void TheHeaderRowIsTheFirstWithTwoAdjacentTextCellsBelowBlankRows()
        {
            // Row 3's two texts are not adjacent and row 4 holds numbers, so row 5, where Score
            // and Rank sit side by side, is the header; its blank cells are skipped and each
            // header keeps its own column index.
            var sheet = NewSheet(
                new object[] { },
                new object[] { },
                new object[] { "Report", null, "2024" },
                new object[] { 1.0, 2.0, 3.0 },
                new object[] { "Name", null, "Score", "Rank", null, "Note" },
                new object[] { "a", 1.0, 2.0, 3.0 });

            var headers = new HeaderRepository().GetColumnHeaders(sheet);

            Assert.Equal(new[] { ("Name", 1), ("Score", 3), ("Rank", 4), ("Note", 6) }, headers.Select(header => (header.Name, header.ColumnIndex)));
            Assert.All(headers, header => Assert.Equal(5, header.Row));
        }

        [Fact]
        public void ASheetWithoutAHeaderRowGivesNoHeaders()
        {
            // A lone text cell is not enough for a header row, and an empty sheet gives none
            // either.
            Assert.Empty(new HeaderRepository().GetColumnHeaders(NewSheet(new object[] { 1.0, 2.0 }, new object[] { "only", 3.0 })));
            Assert.Empty(new HeaderRepository().GetColumnHeaders(NewSheet()));
        }

        [Fact]
        public void HeaderKeysAreSnakeCaseAndNeverEmpty()
        {
            // The row is given explicitly as 1; separators become one underscore, "&" becomes
            // "and", text with no letters or digits falls back to "col", 70 characters are cut to
            // 60, and 2024.5 becomes "2024_5".
            var sheet = NewSheet(new object[] { "AKA - Client", " R&D (US) ", "///", new string('x', 70), 2024.5 });

            var keys = new HeaderRepository().GetColumnHeaders(sheet, 1).Select(header => header.JBKey);

            Assert.Equal(new[] { "aka_client", "r_and_d_us", "col", new string('x', 60), "2024_5" }, keys);
        }
    }
}
