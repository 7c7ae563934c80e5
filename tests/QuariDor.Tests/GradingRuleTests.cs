/*
 * Checks how judgement requests turn a cell value into a Band and a Band into a colour. Measured
 * requests compare numbers with Great, Good and Weak cutoffs, while fixed-range requests match
 * listed words. The last test drives JudgementService with a recording formatter, to see the fill
 * blocks it builds for one column.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using QuariDor.Domain.Column;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.CutoffEntry;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Master.Context.Frozen;
using QuariDor.Repositories.Column;
using QuariDor.Repositories.Column.Formatter;
using QuariDor.Ribbon;
using QuariDor.Services.Judgement;
using QuariDor.Services.Persistence;
using QuariDor.Utils;
using Xunit;
using static QuariDor.Tests.AddIn;

namespace QuariDor.Tests
{
    /// <summary>
    /// How cells are graded into bands and how bands become fills.
    /// </summary>
    public class GradingRuleTests
    {
        /// <summary>
        /// Opaque white in ARGB, which GetColor gives for Empty, None and any fixed-range band
        /// without an entry.
        /// </summary>
        private const uint White = 0xFFFFFFFF;

        [Fact]
        public void PerformanceGradesAtOrAboveEachCutoffAndSkipsAMissingOne()
        {
            var request = Measured(JudgementKind.Performance, 30, 20, 10);
            // With Good removed, a value below Great but at or above Weak falls straight to Weak,
            // as 29.99 shows.
            request.GoodCutoffEntry = null;

            Assert.Equal(Band.Great, request.Evaluate(30.0));
            Assert.Equal(Band.Weak, request.Evaluate(29.99));
            // Numeric text is trimmed and parsed, so " 10 " grades as Weak. Whitespace-only text
            // is None, not Empty; only "" and null are Empty.
            Assert.Equal(Band.Weak, request.Evaluate(" 10 "));
            Assert.Equal(Band.Poor, request.Evaluate(9.99));
            Assert.Equal(Band.None, request.Evaluate("n/a"));
            Assert.Equal(Band.None, request.Evaluate("   "));
            Assert.Equal(Band.Empty, request.Evaluate(""));
            Assert.Equal(Band.Empty, request.Evaluate(null));
        }

        [Fact]
        public void CostGradesAtOrBelowEachCutoffAndSkipsAMissingOne()
        {
            // Cost reverses the test: a value at or below a cutoff takes that band, tried from
            // Great down. The int 10 and the decimal 30m grade like doubles.
            var request = Measured(JudgementKind.Cost, 10, 20, 30);

            Assert.Equal(Band.Great, request.Evaluate(10));
            Assert.Equal(Band.Good, request.Evaluate(20.0));
            Assert.Equal(Band.Weak, request.Evaluate(30m));
            Assert.Equal(Band.Poor, request.Evaluate(30.01));

            request.GoodCutoffEntry = null;
            // With Good gone, 15 is above Great's 10 but at or below Weak's 30, so Weak.
            Assert.Equal(Band.Weak, request.Evaluate(15.0));
        }

        [Fact]
        public void FixedRangeMatchesWholeWordsIgnoringCaseAndOuterSpacesFromGreatDown()
        {
            // Entry text is split on commas, trimmed and lowercased, and empty pieces are dropped.
            // "top" is listed under both Great and Good, and Great wins because bands are tried
            // from Great down.
            var request = new FixedRangeJudgementRequest
            {
                GreatCutoffEntry = new FixedRangeCutoffEntry(" Strong Buy , top,", ColorConstants.DEFAULT_COLOR_GREAT),
                GoodCutoffEntry = new FixedRangeCutoffEntry("top, hold", ColorConstants.DEFAULT_COLOR_GOOD),
                PoorCutoffEntry = new FixedRangeCutoffEntry("sell", ColorConstants.DEFAULT_COLOR_POOR)
            };

            Assert.Equal(new[] { "strong buy", "top" }, request.GreatCutoffEntry.Values);
            Assert.Equal(Band.Great, request.Evaluate("  STRONG BUY "));
            Assert.Equal(Band.Great, request.Evaluate("Top"));
            Assert.Equal(Band.Good, request.Evaluate("hold"));
            Assert.Equal(Band.Poor, request.Evaluate("SELL"));
            // Inner spacing must match exactly, and a partial word such as "hol" does not match.
            Assert.Equal(Band.None, request.Evaluate("strong  buy"));
            Assert.Equal(Band.None, request.Evaluate("hol"));
            // Unlike measured requests, whitespace-only text counts as Empty here.
            Assert.Equal(Band.Empty, request.Evaluate(" "));
            Assert.Equal(Band.Empty, request.Evaluate(null));
        }

        [Fact]
        public void GetColorFallsBackToTheBandDefaultsForMeasuredAndToWhiteForFixedRange()
        {
            // Only Great gets its own colour, so the other measured bands fall back to their
            // defaults.
            var measured = new MeasuredJudgementRequest(JudgementKind.Performance)
            {
                GreatCutoffEntry = new NumericCutoffEntry(1, 0x123456)
            };
            var fixedRange = new FixedRangeJudgementRequest { GoodCutoffEntry = new FixedRangeCutoffEntry("a", 0x654321) };

            Assert.Equal(0x123456u, measured.GetColor(Band.Great));
            Assert.Equal(ColorConstants.DEFAULT_COLOR_GOOD, measured.GetColor(Band.Good));
            Assert.Equal(ColorConstants.DEFAULT_COLOR_WEAK, measured.GetColor(Band.Weak));
            Assert.Equal(ColorConstants.DEFAULT_COLOR_POOR, measured.GetColor(Band.Poor));
            Assert.Equal(White, measured.GetColor(Band.Empty));
            Assert.Equal(White, measured.GetColor(Band.None));
            Assert.Equal(0x654321u, fixedRange.GetColor(Band.Good));
            Assert.Equal(White, fixedRange.GetColor(Band.Great));
            Assert.Equal(White, fixedRange.GetColor(Band.Poor));
        }

        [Fact]
        public void JudgementServiceMergesRunsSplitsOnBandChangesAndClearsEmptyAndUnmatchedCells()
        {
            // Rows 2 to 7 hold 35, 31, 1, empty, "n/a" and 40. The two great values merge into one
            // block (2–3). The empty and unmatched rows stay as separate cleared blocks, since a
            // band change splits a block even when neither has a colour.
            var sheet = NewSheet(
                new object[] { "Score" }, new object[] { 35.0 }, new object[] { 31.0 }, new object[] { 1.0 },
                new object[] { null }, new object[] { "n/a" }, new object[] { 40.0 });
            var formatter = new RecordingFormatter();
            var service = new JudgementService(new ExcelColumnRepository(), Resolve<IPersistenceService>(), formatter);

            // Start row 2 skips the header, and only column 1 is graded.
            service.ApplyJudgementToColumn(new FrozenContext(App, new HiddenBandsRibbonState()), Measured(JudgementKind.Performance, 30, 20, 10), new List<int> { 1 }, 2);

            int great = Ole(ColorConstants.DEFAULT_COLOR_GREAT), poor = Ole(ColorConstants.DEFAULT_COLOR_POOR);
            Assert.Equal(new (int, int, int?)[] { (2, 3, great), (4, 4, poor), (5, 5, null), (6, 6, null), (7, 7, great) },
                formatter.Blocks.Select(block => (block.StartRow, block.EndRow, block.OleColor)));
        }

        /// <summary>
        /// Keeps the blocks instead of writing fills, so the test sees the service's grouping
        /// directly.
        /// </summary>
        private sealed class RecordingFormatter : IExcelColumnFormatterRepository
        {
            public List<FillBlock> Blocks { get; } = new List<FillBlock>();

            public void ApplyFillByBlocks(Worksheet sheet, int columnIndex, IReadOnlyList<FillBlock> blocks) => Blocks.AddRange(blocks);
        }
    }
}
