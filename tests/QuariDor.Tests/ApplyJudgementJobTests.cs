/*
 * Runs the apply-judgement command end to end on the in-memory Excel host. It lays out a sheet,
 * selects two header cells and resolves the command from the add-in's DI. It then checks the fill
 * left in every cell of the three columns and the rules the persistence service holds for that
 * workbook and sheet.
 */
using System.Linq;
using QuariDor.Commands.ApplyJudgement;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Ribbon;
using QuariDor.Services.Persistence;
using QuariDor.Utils;
using Xunit;
using static QuariDor.Tests.AddIn;

namespace QuariDor.Tests
{
    public class ApplyJudgementJobTests
    {
        [Fact]
        public void MeasuredRequestColoursTheSelectedColumnsAndIsStoredInTheWorkbook()
        {
            // Checks that the ribbon object the host took at load already holds its persistence
            // member before any rule is applied.
            Assert.NotNull(((JudgmentRibbon)Host.RibbonObject)._ribbonPersistence);
            var sheet = NewSheet(
                new object[] { "Growth", "Margin", "Note" },
                new object[] { 35.0, 1.0, "a" },
                new object[] { 25.0, 21.0, "b" },
                new object[] { 15.0, 11.0, "c" },
                new object[] { 5.0, 31.0, "d" },
                new object[] { null, null, "e" },
                new object[] { 30.0, 20.0, "f" });
            // Selects A1:B1, so only columns 1 and 2 are graded and the "Note" column keeps no
            // fill.
            Select(sheet, 1, 1, 2);

            var result = Resolve<IApplyJudgementCommand>()
                .Execute(CurrentWindow, Measured(JudgementKind.Performance, 30, 20, 10));

            Assert.True(result.WasExecuted);
            int great = Ole(ColorConstants.DEFAULT_COLOR_GREAT), good = Ole(ColorConstants.DEFAULT_COLOR_GOOD);
            int weak = Ole(ColorConstants.DEFAULT_COLOR_WEAK), poor = Ole(ColorConstants.DEFAULT_COLOR_POOR);
            // Performance with cutoffs 30/20/10 on column 1: 35 is great, 25 good, 15 weak and 5
            // poor. The empty row 6 and the header in row 1 get no fill, and 30 is great because
            // the cutoff is inclusive.
            Assert.Equal(new int?[] { null, great, good, weak, poor, null, great }, Enumerable.Range(1, 7).Select(r => FillOf(sheet, r, 1)));
            // Column 2 under the same cutoffs: 1 is poor, 21 good, 11 weak, 31 great and 20 good.
            Assert.Equal(new int?[] { null, poor, good, weak, great, null, good }, Enumerable.Range(1, 7).Select(r => FillOf(sheet, r, 2)));
            Assert.Null(FillOf(sheet, 2, 3));

            var stored = Resolve<IPersistenceService>();
            var rules = stored.GetAllJudgementsForCurrentWorkbookAndSheet(CurrentWindow.CaptureFrozenContext());
            Assert.Equal(new[] { 1, 2 }, rules.Select(r => r.ColumnIndex).OrderBy(c => c));
            // Each stored rule starts at row 2, the row below the selected header.
            Assert.All(rules, r => Assert.Equal(2, r.RowIndex));
            var rule = Assert.IsType<MeasuredJudgementRequest>(stored.TryGetJudgementAtColumn(CurrentWindow.CaptureFrozenContext(), 1));
            Assert.Equal(new[] { 30.0, 20.0, 10.0 }, new[] { rule.GreatCutoffEntry.CutoffValue, rule.GoodCutoffEntry.CutoffValue, rule.WeakCutoffEntry.CutoffValue });
        }
    }
}
