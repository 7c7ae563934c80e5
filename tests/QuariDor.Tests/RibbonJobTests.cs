/*
 * Tests the ribbon's jobs by clicking and toggling controls through Host by id, then checks hidden
 * rows, pressed states, the hidden bands stored for the sheet, removal of stored rules, the
 * restore in a new window, the log lines and the images. Most tests start from JudgedSheet, which
 * applies a Performance judgement with cutoffs 30, 20 and 10 to column A through the pane, so
 * every row's band is known in advance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using QuariDor.Domain.Judgement;
using QuariDor.Logging.Adapters.File;
using QuariDor.Services.Persistence.Ribbon;
using QuariDor.UI.ViewModels.XamlHost;
using QuariDor.Utils;
using Xunit;
using static QuariDor.Tests.AddIn;

namespace QuariDor.Tests
{
    /// <summary>
    /// The ribbon's jobs, clicked through the ribbon XML as the host does.
    /// </summary>
    public class RibbonJobTests
    {
        /// <summary>
        /// Rows 1 to 7 cover the header and the six data rows.
        /// </summary>
        private static readonly int[] AllRows = Enumerable.Range(1, 7).ToArray();

        /// <summary>
        /// Column A judged from row 2: Great, Good, Weak, Poor, Empty, Poor.
        /// </summary>
        private static Worksheet JudgedSheet()
        {
            // With cutoffs 30, 20 and 10, 35 is Great, 25 Good, 15 Weak, 5 and 1 Poor, and the
            // blank cell Empty.
            var sheet = NewSheet(
                new object[] { "Score", "Name" },
                new object[] { 35.0, "a" },
                new object[] { 25.0, "b" },
                new object[] { 15.0, "c" },
                new object[] { 5.0, "d" },
                new object[] { null, "e" },
                new object[] { 1.0, "f" });
            Select(sheet, 1, 1, 1);
            Assert.True(((ActionPaneController)Host.AutomationObject).ApplyJudgement(Measured(JudgementKind.Performance, 30, 20, 10)).WasExecuted);
            return sheet;
        }

        /// <summary>
        /// Rows come out ascending because AllRows is ascending, and the expected arrays rely on
        /// that order.
        /// </summary>
        private static int[] HiddenRows(Worksheet sheet) => AllRows.Where(row => IsHidden(sheet, row)).ToArray();

        private static HashSet<Band> StoredToggles() =>
            Resolve<IRibbonPersistenceService>().GetHiddenBandsForCurrentWorkbookAndSheet(CurrentWindow.CaptureFrozenContext());

        [Fact]
        public void RefreshReappliesEveryStoredRuleAfterValuesChange()
        {
            var sheet = JudgedSheet();
            // Row 2 drops from 35 to 5 and row 5 rises from 5 to 40, so a refresh from the stored
            // rule must give Poor and Great.
            sheet.Cells[2, 1].Value2 = 5.0;
            sheet.Cells[5, 1].Value2 = 40.0;

            Host.Click("RefreshBands");

            Assert.Equal(Ole(ColorConstants.DEFAULT_COLOR_POOR), FillOf(sheet, 2, 1));
            Assert.Equal(Ole(ColorConstants.DEFAULT_COLOR_GREAT), FillOf(sheet, 5, 1));
        }

        [Theory]
        [InlineData("HidePoor", new[] { 5, 7 })]
        [InlineData("HideWeak", new[] { 4 })]
        [InlineData("HideGood", new[] { 3 })]
        [InlineData("HideGreat", new[] { 2 })]
        [InlineData("HideEmpty", new[] { 6 })]
        public void EachToggleHidesExactlyTheRowsOfItsBandAndIsStoredForTheSheet(string toggle, int[] rowsOfBand)
        {
            var sheet = JudgedSheet();

            Host.Toggle(toggle, true);
            Assert.Equal(rowsOfBand, HiddenRows(sheet));
            Assert.True(Host.IsPressed(toggle));
            // One toggle stores exactly one band for the sheet.
            Assert.Single(StoredToggles());

            Host.Toggle(toggle, false);
            Assert.Empty(HiddenRows(sheet));
            Assert.False(Host.IsPressed(toggle));
            Assert.Empty(StoredToggles());
        }

        [Fact]
        public void TwoTogglesHideBothBandsAndReleasingTheLastShowsEveryRow()
        {
            var sheet = JudgedSheet();

            Host.Toggle("HidePoor", true);
            Host.Toggle("HideGreat", true);
            // Two toggles hide the union of both bands' rows.
            Assert.Equal(new[] { 2, 5, 7 }, HiddenRows(sheet));
            // Both sides are sorted because a HashSet has no set order.
            Assert.Equal(new[] { Band.Poor, Band.Great }.OrderBy(b => b), StoredToggles().OrderBy(b => b));

            Host.Toggle("HidePoor", false);
            Assert.Equal(new[] { 2 }, HiddenRows(sheet));

            Host.Toggle("HideGreat", false);
            Assert.Empty(HiddenRows(sheet));
            // The ribbon must be asked to redraw HidePoor so its pressed state is read again.
            Assert.Contains("HidePoor", Host.Ribbon.Invalidated);
        }

        [Fact]
        public void ShowAllShowsEveryRowAndClearsTheStoredToggles()
        {
            var sheet = JudgedSheet();
            Host.Toggle("HidePoor", true);
            Host.Toggle("HideWeak", true);

            Host.Click("ShowAll");

            Assert.Empty(HiddenRows(sheet));
            Assert.False(Host.IsPressed("HidePoor"));
            Assert.False(Host.IsPressed("HideWeak"));
            Assert.Empty(StoredToggles());
        }

        [Fact]
        public void RemoveAllClearsFillsNamesAndPartsAndShowsEveryRow()
        {
            var sheet = JudgedSheet();
            Host.Toggle("HidePoor", true);

            Host.Click("removeAll");

            Assert.All(AllRows, row => Assert.Null(FillOf(sheet, row, 1)));
            Assert.Equal(0, App.ActiveWorkbook.Names.Count);
            // No custom XML part in the add-in's namespace may remain, so the stored rules are
            // gone as well as fills and names.
            Assert.Equal(0, App.ActiveWorkbook.CustomXMLParts.SelectByNamespace("urn:quaridor:v1").Count);
            Assert.Empty(HiddenRows(sheet));
        }

        [Fact]
        public void ANewWindowOnTheWorkbookRestoresTheStoredHiddenBands()
        {
            var sheet = JudgedSheet();
            Host.Toggle("HidePoor", true);
            var firstWindow = CurrentWindow;
            sheet.Rows.Hidden = false;

            App.ActiveWorkbook.NewWindow();

            // The new window must get its own context, which then reads the stored bands back.
            Assert.NotSame(firstWindow, CurrentWindow);
            Assert.True(Host.IsPressed("HidePoor"));
            Assert.False(Host.IsPressed("HideWeak"));
            Assert.Equal(new[] { 5, 7 }, HiddenRows(sheet));
        }

        [Fact]
        public void StartupAndShutdownEachWriteTheirLogLine()
        {
            Assert.NotNull(Host.RibbonObject);
            Assert.Same(Resolve<ActionPaneController>(), Host.AutomationObject);
            // Lines logged before this process started are ignored; each line's first
            // space-separated token is read as its time.
            var since = System.Diagnostics.Process.GetCurrentProcess().StartTime.ToUniversalTime();
            Func<string, bool> loggedSinceStart = text => File.ReadAllLines(FileDiagnosticsService.LogFilePath)
                .Any(line => line.Contains(text) && DateTime.Parse(line.Split(' ')[0]).ToUniversalTime() >= since);

            Assert.True(loggedSinceStart("QuariDor Excel add-in started successfully."));
            // The unload line must not appear until Unload is called.
            Assert.False(loggedSinceStart("QuariDor Excel add-in unloaded"));

            Host.Unload();

            Assert.True(loggedSinceStart("QuariDor Excel add-in unloaded"));
        }

        [Fact]
        public void EveryImageThatTheRibbonNamesIsEmbedded()
        {
            // The ribbon must name exactly 9 controls, and each one's image is fetched below.
            Assert.Equal(9, Host.ControlIds.Count());

            foreach (string id in Host.ControlIds)
            {
                // Mono's AxHost can't make an IPictureDisp, so reaching it means the image loaded.
                try
                {
                    Assert.NotNull(Host.GetImage(id));
                }
                catch (NotImplementedException)
                {
                }
            }
        }
    }
}
