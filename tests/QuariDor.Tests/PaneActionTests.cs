/*
 * Drives the task pane's controller, taken from the shared add-in host, on sheets built with
 * NewSheet and Select, then checks cell fills, the stored rules and the trial line. The last test
 * builds its own LicensingManager whose trial clock is past the end, to check that a licensed
 * command is refused, asks for a licence once and changes nothing in the workbook.
 */
using System;
using System.Linq;
using QuariDor.Commands.ApplyJudgement;
using QuariDor.Commands.Delete;
using QuariDor.Domain.Judgement;
using QuariDor.Domain.Judgement.CutoffEntry;
using QuariDor.Domain.Judgement.Request;
using QuariDor.Licensing;
using QuariDor.Licensing.Services.Checkout;
using QuariDor.Licensing.Services.Licensing;
using QuariDor.Licensing.Services.Time;
using QuariDor.Licensing.Services.Trial;
using QuariDor.Orchestrators.ApplyJudgement;
using QuariDor.Repositories.Trial;
using QuariDor.Services.Persistence;
using QuariDor.Services.PeVolitility;
using QuariDor.Services.SheetHeaders;
using QuariDor.UI.ViewModels.XamlHost;
using QuariDor.Utils;
using QuariDor.Utils.Browser;
using Xunit;
using static QuariDor.Tests.AddIn;

namespace QuariDor.Tests
{
    /// <summary>
    /// The pane's actions, through the controller that the add-in hands out.
    /// </summary>
    public class PaneActionTests
    {
        /// <summary>
        /// Read again from the host on each use, so every test goes through the controller the
        /// add-in hands out.
        /// </summary>
        private static ActionPaneController Pane => (ActionPaneController)Host.AutomationObject;

        [Fact]
        public void FixedRangeRequestColoursATextColumnByItsWordLists()
        {
            var sheet = NewSheet(
                new object[] { "Answer", "Other" },
                new object[] { "Yes" },
                new object[] { " maybe " },
                new object[] { "NO" },
                new object[] { "never" },
                new object[] { "dunno" });
            Select(sheet, 1, 1, 1);
            // Each entry takes a comma-separated word list; the expectations show that "Yes"
            // matches "yes, y" whatever the case, " maybe " matches once trimmed, "NO" matches
            // "no", and "dunno" matches no list.
            var request = new FixedRangeJudgementRequest
            {
                GreatCutoffEntry = new FixedRangeCutoffEntry("yes, y", ColorConstants.DEFAULT_COLOR_GREAT),
                GoodCutoffEntry = new FixedRangeCutoffEntry("Maybe", ColorConstants.DEFAULT_COLOR_GOOD),
                WeakCutoffEntry = new FixedRangeCutoffEntry("no", ColorConstants.DEFAULT_COLOR_WEAK),
                PoorCutoffEntry = new FixedRangeCutoffEntry("never", ColorConstants.DEFAULT_COLOR_POOR)
            };

            Assert.True(Pane.ApplyJudgement(request).WasExecuted);

            // Rows 2 to 6 are the five values under the header; the unmatched "dunno" in row 6 is
            // expected to keep no fill.
            Assert.Equal(
                new int?[] { Ole(ColorConstants.DEFAULT_COLOR_GREAT), Ole(ColorConstants.DEFAULT_COLOR_GOOD), Ole(ColorConstants.DEFAULT_COLOR_WEAK), Ole(ColorConstants.DEFAULT_COLOR_POOR), null },
                Enumerable.Range(2, 5).Select(row => FillOf(sheet, row, 1)));
        }

        [Fact]
        public void RemoveClearsTheSelectedColumnsAndDropsTheirRulesOnly()
        {
            // With cutoffs 30, 20 and 10, row 2 falls as 35 Great, 25 Good and 15 Weak, which is
            // why column C is expected to keep the weak colour.
            var sheet = NewSheet(
                new object[] { "A", "B", "C" },
                new object[] { 35.0, 25.0, 15.0 },
                new object[] { 5.0, 5.0, 5.0 });
            Select(sheet, 1, 1, 3);
            // The judgement covers all three columns before the selection is narrowed to the first
            // two.
            Pane.ApplyJudgement(Measured(JudgementKind.Performance, 30, 20, 10));
            Select(sheet, 1, 1, 2);

            Assert.True(Pane.RemoveJudgements().WasExecuted);

            Assert.All(new[] { 1, 2 }, column => Assert.Null(FillOf(sheet, 2, column)));
            Assert.Equal(Ole(ColorConstants.DEFAULT_COLOR_WEAK), FillOf(sheet, 2, 3));
            // Only column 3's rule may remain stored, so removal drops rules for the selected
            // columns and leaves the others.
            var rules = Resolve<IPersistenceService>().GetAllJudgementsForCurrentWorkbookAndSheet(CurrentWindow.CaptureFrozenContext());
            Assert.Equal(new[] { 3 }, rules.Select(rule => rule.ColumnIndex));
        }

        [Fact]
        public void TheTrialLineCountsTheDaysLeft()
        {
            // The line holds only a whole count of days and ends with a space.
            Assert.Matches(@"^\d+ days left in trial\. $", Pane.GetTrialText());
        }

        [Fact]
        public void AfterTheTrialALicensedCommandIsBlockedAndAsksForALicence()
        {
            var sheet = NewSheet(new object[] { "A", "B" }, new object[] { 35.0, 5.0 });
            Select(sheet, 1, 1, 2);
            // The trial service reads the real registry start but gets a clock 16 days ahead, so
            // the trial the add-in started on load reads as expired.
            var expired = new LicensingManager(
                new TrialService(new WindowsRegistryRepository(), new ClockAfterTheTrial()),
                new WindowsRegistryRepository(),
                Resolve<ILicensingService>(),
                Resolve<ICheckoutService>(),
                Resolve<IBrowserLauncher>());
            var command = new ApplyJudgementCommand(expired, Resolve<IApplyJudgementOrchestrator>());
            int licenceRequests = 0;
            // Counts requests raised on the window for the licence form; exactly one is expected.
            CurrentWindow.LicenseRegisterRequested += (sender, e) => licenceRequests++;

            var result = command.Execute(CurrentWindow, Measured(JudgementKind.Performance, 30, 20, 10));

            Assert.True(result.WasBlockedByLicense);
            Assert.Equal(1, licenceRequests);
            // Blocking must happen before any work: no fill and no workbook names are left behind.
            Assert.Null(FillOf(sheet, 2, 1));
            Assert.Equal(0, App.ActiveWorkbook.Names.Count);
            // A pane built over the expired manager must show the expired text in place of a day
            // count.
            var expiredPane = new ActionPaneController(command, Resolve<IDeleteJudgementCommand>(),
                Resolve<ISheetHeaderService>(), expired, Resolve<IPeVolitilityService>());
            Assert.Equal(ConstantStrings.STR_TRIAL_EXPIRED, expiredPane.GetTrialText());
        }

        /// <summary>
        /// A clock sixteen days after now, past the 15-day trial that loading the add-in started.
        /// </summary>
        private sealed class ClockAfterTheTrial : IDateTimeProvider
        {
            /// <summary>
            /// Computed on each read, so it stays 16 days ahead of real time.
            /// </summary>
            public DateTime UtcNow => DateTime.UtcNow.AddDays(16);
        }
    }
}
