/*
 * Tests the Excel speed mode's nesting and restore, the removal of window contexts when a workbook
 * closes, number coercion, the P/E DTO mapping and the status bar message. Most of these build a
 * bare Application and wrap it with FrozenOn, so each check sees only the settings the test set
 * itself.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using QuariDor.Dtos.Dtos.Json.PeVolitility;
using QuariDor.Dtos.Mappers.Json;
using QuariDor.Master.Context;
using QuariDor.Master.Context.Frozen;
using QuariDor.Repositories.SpeedMode.Lite;
using QuariDor.Ribbon;
using QuariDor.Services.SpeedMode;
using QuariDor.Services.StatusBarNotification;
using QuariDor.Utils;
using Xunit;
using static QuariDor.Tests.AddIn;

namespace QuariDor.Tests
{
    /// <summary>
    /// Speed mode, number coercion, the P/E mapping and the status bar.
    /// </summary>
    public class PlumbingRuleTests
    {
        /// <summary>
        /// A new context on each call; nesting is recognised by the shared Application, not by the
        /// same context object.
        /// </summary>
        private static IFrozenContext FrozenOn(Application app) => new FrozenContext(app, new HiddenBandsRibbonState());

        [Fact]
        public void SpeedModeRestoresTheUsersSettingsOnlyAtTheOutermostStop()
        {
            // EnableEvents starts off as the user's own setting, so the restore must put back
            // false rather than a default.
            var app = new Application { EnableEvents = false };
            var speed = new ExcelSpeedModeService(new LiteExcelSpeedModeRepository());

            speed.Start(FrozenOn(app));
            // A second start on the same application nests, while a start on a different
            // application during a run must throw.
            speed.Start(FrozenOn(app));
            Assert.Throws<InvalidOperationException>(() => speed.Start(FrozenOn(new Application())));
            // Stopping the inner level leaves screen updating, events and alerts all off.
            speed.Stop();
            Assert.Equal((false, false, false), (app.ScreenUpdating, app.EnableEvents, app.DisplayAlerts));

            // Only the outermost stop restores, bringing screen updating and alerts back on and
            // events back to the user's false.
            speed.Stop();
            Assert.Equal((true, false, true), (app.ScreenUpdating, app.EnableEvents, app.DisplayAlerts));
        }

        [Fact]
        public void SpeedModeRestoresTheUsersSettingsAfterAThrow()
        {
            // Alerts start off, so after the throw they must be restored to off.
            var app = new Application { DisplayAlerts = false };
            var speed = new ExcelSpeedModeService(new LiteExcelSpeedModeRepository());

            // Run passes the action's exception on to the caller and still restores the settings
            // first.
            Assert.Throws<InvalidOperationException>(() => speed.Run(FrozenOn(app), () => throw new InvalidOperationException()));

            Assert.Equal((true, true, false), (app.ScreenUpdating, app.EnableEvents, app.DisplayAlerts));
            // Screen updating is off inside the action and back on once Run returns.
            speed.Run(FrozenOn(app), () => Assert.False(app.ScreenUpdating));
            Assert.True(app.ScreenUpdating);
        }

        [Fact]
        public void ClosingAWorkbookDropsTheContextsOfItsWindowsOnly()
        {
            NewSheet();
            var kept = CurrentWindow;
            // Each Hwnd is read right after its NewSheet, so it names the window that was active
            // then.
            int keptHwnd = App.ActiveWindow.Hwnd;
            var closing = NewSheet();
            int closingHwnd = App.ActiveWindow.Hwnd;
            Assert.NotNull(CurrentWindow);
            var registry = Resolve<MasterWindowContextRegistry>();

            // Closing must remove the context for closingHwnd and keep the same context object for
            // keptHwnd.
            App.ActiveWorkbook.Close();

            Assert.Null(registry.Get(closingHwnd));
            Assert.Same(kept, registry.Get(keptHwnd));
        }

        [Fact]
        public void ValueCoercionReadsFiniteNumbersAndRefusesTheRest()
        {
            // Boxed ints and decimals convert directly.
            Assert.Equal(3.0, ValueCoercion.ToNullableDouble(3));
            Assert.Equal(2.5, ValueCoercion.ToNullableDouble(2.5m));
            // Surrounding spaces, an exponent and a thousands separator are accepted.
            Assert.Equal(1000.0, ValueCoercion.ToNullableDouble(" 1e3 "));
            Assert.Equal(-1234.5, ValueCoercion.ToNullableDouble("-1,234.5"));
            // NaN, infinity, text that overflows double such as "1e400", the text "nan", trailing
            // letters and DBNull all give null.
            Assert.Null(ValueCoercion.ToNullableDouble(double.NaN));
            Assert.Null(ValueCoercion.ToNullableDouble(float.PositiveInfinity));
            Assert.Null(ValueCoercion.ToNullableDouble("1e400"));
            Assert.Null(ValueCoercion.ToNullableDouble("nan"));
            Assert.Null(ValueCoercion.ToNullableDouble("12abc"));
            Assert.Null(ValueCoercion.ToNullableDouble(DBNull.Value));

            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Under German settings both the comma and the dot are expected to read as a
                // decimal point giving 1.5.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(1.5, ValueCoercion.ToNullableDouble("1,5"));
                Assert.Equal(1.5, ValueCoercion.ToNullableDouble("1.5"));
            }
            finally
            {
                // Restores the culture so later tests parse as before.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ThePeMapperParsesWhatItCanAndFailsWithoutData()
        {
            var mapper = new PeVolitilityDtoMapper();

            // "1e1" maps to 10, "abc" to null, "12.0" to null for a whole-day field, and a blank
            // DatesAnalyzed to null.
            var mapped = mapper.MapToDomain(new PeVolitilityResultDto
            {
                Success = true,
                StatusCode = 200,
                Data = new PeVolitilityResponseDto { CurrentPe = "12.5", MinPe52Week = "1e1", MaxPe52Week = "abc", DaysInCurrentPeBand = "12.0", MostCommonPeBandDays = "7", DateRun = "2024-03-01", DatesAnalyzed = " " }
            });

            Assert.True(mapped.Success);
            Assert.Equal((12.5, 10.0, (double?)null), (mapped.Data.CurrentPe, mapped.Data.MinPe52Week, mapped.Data.MaxPe52Week));
            Assert.Equal(((int?)null, 7, (int?)null), (mapped.Data.DaysInCurrentPeBand, mapped.Data.MostCommonPeBandDays, mapped.Data.DatesAnalyzed));
            Assert.Equal(new DateTime(2024, 3, 1), mapped.Data.DateRun);
            // A date with a time part maps to null, so only the date-only form is read.
            Assert.Null(mapper.MapToDomain(new PeVolitilityResultDto { Success = true, Data = new PeVolitilityResponseDto { DateRun = "2024-03-01T00:00:00" } }).Data.DateRun);

            // A null DTO maps to failure with status 0.
            Assert.Equal((false, 0), (mapper.MapToDomain(null).Success, mapper.MapToDomain(null).StatusCode));
            // Success with no Data is still turned into a failure with this message.
            Assert.Equal("P/E volatility service returned no data.", mapper.MapToDomain(new PeVolitilityResultDto { Success = true, StatusCode = 204 }).ErrorMessage);
            // The error's Description wins over the raw ErrorMessage, which is used only when
            // there is no error object.
            Assert.Equal("described", mapper.MapToDomain(new PeVolitilityResultDto { StatusCode = 404, Error = new PeVolitilityErrorDto { Description = "described" }, ErrorMessage = "raw" }).ErrorMessage);
            Assert.Equal("raw", mapper.MapToDomain(new PeVolitilityResultDto { StatusCode = 502, ErrorMessage = "raw" }).ErrorMessage);
        }

        [Fact]
        public async Task TheStatusBarShowsTheMessageThenIsHandedBack()
        {
            var app = new Application();

            // The message is already shown when the call returns; the returned task completes
            // after the delay, when the bar is released.
            Task release = new StatusBarNotificationService().DisplayNotificationAndReleaseAfter(FrozenOn(app), "Bands applied", 50);

            Assert.Equal("Bands applied", app.StatusBar);
            await release;
            // False is the value that hands the status bar back to Excel.
            Assert.Equal(false, app.StatusBar);
        }
    }
}
