/*
 * Exercises the add-in's licensing, checkout and P/E volatility calls, both through the live task
 * pane controller and through services built directly against a chosen base URL. Tests that go
 * through Pane share the AddIn host and the servers configured for the run. The others use
 * WithSettings or WithSettingsAtADeadPort, which set three URL environment variables only while
 * the service object is built and then restore them. The P/E test works out its expected figures
 * from a CSV found by walking up from the test binary's folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using QuariDor.Dtos.Mappers.Json;
using QuariDor.Licensing;
using QuariDor.Licensing.Services.Checkout;
using QuariDor.Licensing.Services.Licensing;
using QuariDor.Repositories.PeVolitility;
using QuariDor.Repositories.Trial;
using QuariDor.Services.PeVolitility;
using QuariDor.UI.ViewModels.XamlHost;
using QuariDor.Utils.ConfigurationSettings;
using Xunit;
using static QuariDor.Tests.AddIn;

namespace QuariDor.Tests
{
    /// <summary>
    /// The licensing, billing and P/E volatility calls, against the stand-in servers that
    /// stubs/with-services starts and points the add-in at.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// The cast is repeated on each access and throws InvalidCastException if the host exposes
        /// any other automation object.
        /// </summary>
        private static ActionPaneController Pane => (ActionPaneController)Host.AutomationObject;

        [Fact]
        public async Task RedeemingAKeyIsRefusedAndTheAddInStaysNotActivated()
        {
            var result = await Pane.ActivateLicense("QD-1234-5678");

            Assert.False(result.IsSuccess);
            Assert.Equal(422, result.StatusCode);
            Assert.Equal(LicensingErrorReasonCodes.INVALID_LICENSE, result.ReasonCode);
            Assert.Contains("QD-1234-5678", result.Message);
            // Both the in-memory manager and the registry store are checked, so a refused key must
            // leave neither of them marked as activated.
            Assert.False(Resolve<ILicensingManager>().IsActivated);
            Assert.False(new WindowsRegistryRepository().IsActivated());
        }

        [Fact]
        public async Task TheCheckoutUrlFromBillingIsHandedToTheBrowser()
        {
            // GetTempFileName creates the file empty, so the reads below never fail on a missing
            // file; the URL that reached the browser launch is read back from the file named by
            // XDG_OPEN_LOG.
            string browserLog = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("XDG_OPEN_LOG", browserLog);

            var result = await Pane.OpenCheckout();

            Assert.True(result.Success, result.ErrorMessage);
            // The expected prefix comes from the same settings class the add-in uses, so the
            // checkout URL must be built on the configured billing base.
            Assert.StartsWith(new ProdConfigurationSettings().BillingServiceUrl + "/checkout/", result.Data.CheckoutUrl);
            // The browser launch may finish after OpenCheckout returns, so the file is polled up
            // to 50 times at 100 ms, about five seconds, before the assertion reports whatever it
            // holds.
            for (int wait = 0; wait < 50 && File.ReadAllText(browserLog).Trim() != result.Data.CheckoutUrl; wait++)
                Thread.Sleep(100);
            Assert.Equal(result.Data.CheckoutUrl, File.ReadAllText(browserLog).Trim());
            // Fetching the checkout page itself checks that the URL is live on the billing server
            // and not just well-formed.
            Assert.Contains("unpaid", await new HttpClient().GetStringAsync(result.Data.CheckoutUrl));
        }

        [Fact]
        public async Task PeVolitilityComesBackWithTheFiguresOfTheHistory()
        {
            var date = new DateTime(2024, 6, 28);
            // Kept rows are ACME rows with three fields and a parsable date inside the 364-day
            // window ending on the run date. For 2024-06-28 that is after 2023-06-30 up to and
            // including 2024-06-28. Malformed rows are skipped silently, and TryParse uses the
            // current culture.
            var history = File.ReadAllLines(FindUp("stubs/pe_history.csv"))
                .Select(line => line.Split(','))
                .Where(fields => fields.Length == 3 && fields[1] == "ACME" && DateTime.TryParse(fields[0], out DateTime day) && day > date.AddDays(-364) && day <= date)
                .Select(fields => double.Parse(fields[2], CultureInfo.InvariantCulture))
                .ToList();

            var result = await Pane.GetPeVolitility("2024-06-28", "ACME");

            Assert.True(result.Success, result.ErrorMessage);
            Assert.Equal("ACME", result.Data.StockSymbol);
            Assert.Equal(history.Min(), result.Data.MinPe52Week);
            Assert.Equal(history.Max(), result.Data.MaxPe52Week);
            // CurrentPe is compared with the last kept row, so this expectation relies on the CSV
            // being in ascending date order.
            Assert.Equal(history.Last(), result.Data.CurrentPe);
            Assert.Equal(history.Count, result.Data.DatesAnalyzed);
            Assert.Equal(date, result.Data.DateRun);
            // The percentile is only range-checked, since its exact value depends on the ranking
            // method the server uses.
            Assert.InRange(result.Data.Pe52WeekPercentile.Value, 0, 100);
            Assert.Equal(23, result.Data.CurrentPositionAscii.Length);
        }

        [Fact]
        public async Task ABlankSymbolIsRefusedBeforeAnyRequest()
        {
            // The repository points at a dead port, so any request would come back as 502 (see the
            // unreachable test). A 400 therefore shows that the whitespace-only symbol was
            // rejected before anything was sent.
            var service = new PeVolitilityService(WithSettingsAtADeadPort(settings => new PeVolitilityRepository(settings)), new PeVolitilityDtoMapper());

            var result = await service.GetPeVolitilityAsync("2024-06-28", " ");

            Assert.False(result.Success);
            Assert.Equal(400, result.StatusCode);
            Assert.Equal("stockSymbol is required.", result.ErrorMessage);
        }

        [Fact]
        public async Task AFailedLookupKeepsItsStatusWithTheDescriptionOrTheBody()
        {
            // ZZZZ is not in the server's data, so the lookup fails with 404 and the server's own
            // description becomes the error message.
            var result = await Pane.GetPeVolitility("2024-06-28", "ZZZZ");

            Assert.False(result.Success);
            Assert.Equal(404, result.StatusCode);
            Assert.Equal("Unknown stock symbol: ZZZZ.", result.ErrorMessage);

            // The scripted server answers 503 with a bare HTML body. The service is expected to
            // pass that raw body through as the message, keeping the upstream status.
            using (var server = new ScriptedServer((503, "<html>Service Unavailable</html>")))
            {
                var service = new PeVolitilityService(WithSettings(server.Url, settings => new PeVolitilityRepository(settings)), new PeVolitilityDtoMapper());
                var proxied = await service.GetPeVolitilityAsync("2024-06-28", "ACME");

                Assert.Equal((false, 503, "<html>Service Unavailable</html>"), (proxied.Success, proxied.StatusCode, proxied.ErrorMessage));
            }
        }

        [Fact]
        public async Task EachServiceReportsItsOwnUnreachableResult()
        {
            // Each service gets its own dead port, and each reports the failure in its own shape.
            // Checkout uses a fixed message, licensing uses 502 with UPSTREAM_ERROR, and the P/E
            // repository uses a failed 502 result.
            var checkout = await WithSettingsAtADeadPort(settings => new CheckoutService(settings)).GetCheckoutUrl();
            var redeem = await WithSettingsAtADeadPort(settings => new LicensingService(settings)).RedeemLicenseKeyAsync("QD-1", "registrationId");
            var pe = await WithSettingsAtADeadPort(settings => new PeVolitilityRepository(settings)).GetPeVolitilityAsync("2024-06-28", "ACME");

            Assert.Equal("Checkout service is down or unreachable. Please try again later.", checkout.ErrorMessage);
            Assert.Equal(502, redeem.StatusCode);
            Assert.Equal(LicensingErrorReasonCodes.UPSTREAM_ERROR, redeem.ReasonCode);
            Assert.False(pe.Success);
            Assert.Equal(502, pe.StatusCode);
        }

        /// <summary>
        /// Builds a service with every service URL setting pointing at a port where nothing
        /// listens, then puts the settings back.
        /// </summary>
        internal static T WithSettingsAtADeadPort<T>(Func<IConfigurationSettings, T> build)
        {
            return WithSettings("http://127.0.0.1:" + ScriptedServer.FreePort(), build);
        }

        internal static T WithSettings<T>(string baseUrl, Func<IConfigurationSettings, T> build)
        {
            string[] names = { "QUARIDOR_BILLING_URL", "QUARIDOR_LICENSING_URL", "QUARIDOR_PEVOLITILITY_URL" };
            // Values are saved before anything is overwritten. A variable that was unset saves as
            // null, and setting null back removes it again.
            string[] saved = names.Select(Environment.GetEnvironmentVariable).ToArray();
            try
            {
                foreach (string name in names)
                    Environment.SetEnvironmentVariable(name, baseUrl);
                // The variables hold baseUrl only while build runs; the returned object is used
                // after they are restored.
                return build(new ProdConfigurationSettings());
            }
            finally
            {
                // Restoring in finally puts the environment back even when build throws, so one
                // test cannot leak URLs into another.
                for (int i = 0; i < names.Length; i++)
                    Environment.SetEnvironmentVariable(names[i], saved[i]);
            }
        }

        private static string FindUp(string relativePath)
        {
            // The walk starts at the test binary's folder and climbs through each parent up to the
            // root, so the nearest ancestor holding the path wins.
            for (var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); folder != null; folder = folder.Parent)
            {
                if (File.Exists(Path.Combine(folder.FullName, relativePath)))
                    return Path.Combine(folder.FullName, relativePath);
            }

            // Reaching the root without a match fails the test with the path that was searched
            // for.
            throw new FileNotFoundException(relativePath);
        }
    }
}
