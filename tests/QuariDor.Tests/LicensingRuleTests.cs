/*
 * Tests the trial rules with a settable clock and an in-memory start store, then the registry
 * store's round trip, then how the checkout and licensing services turn scripted HTTP answers into
 * failures. The trial tests share the fixed Start instant and the Read helper, which flattens a
 * TrialStatus into one tuple so a single assertion compares the active flag, days remaining and
 * expiry together. The service tests point each service at a ScriptedServer, whose answers are
 * used up in order, one per call.
 */
using System;
using System.Threading.Tasks;
using QuariDor.Licensing.Services.Checkout;
using QuariDor.Licensing.Services.Licensing;
using QuariDor.Licensing.Services.Time;
using QuariDor.Licensing.Services.Trial;
using QuariDor.Repositories.Trial;
using Xunit;

namespace QuariDor.Tests
{
    /// <summary>
    /// The trial's clock, where its start is kept, and how the remote services' answers are read.
    /// </summary>
    public class LicensingRuleTests
    {
        /// <summary>
        /// Kept in UTC so the registry test can check that a value saved as local time comes back
        /// as the same instant with UTC kind.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);

        [Fact]
        public void TheTrialEndsAtItsLengthAndCountsPartOfADayAsADay()
        {
            // The clock is moved by assigning UtcNow, so no test waits on real time.
            var clock = new Clock();
            var trial = new TrialService(new StoredTrial { Start = Start }, clock);

            // About 14.997 days have passed, and the expectation is 1 day left, so any part of a
            // day still to run counts as a whole day.
            clock.UtcNow = Start.AddDays(15).AddMinutes(-5);
            Assert.Equal((true, 1, false), Read(trial.GetTrialStatus()));

            // 12.9 days passed leaves 2.1 days, which is expected to count as 3.
            clock.UtcNow = Start.AddDays(12.9);
            Assert.Equal((true, 3, false), Read(trial.GetTrialStatus()));

            // At exactly the full length the trial is already expired with 0 days left, so the end
            // instant itself is outside the trial.
            clock.UtcNow = Start.AddDays(15);
            Assert.Equal((false, 0, true), Read(trial.EnsureTrialInitializedAndGetStatus()));
        }

        [Fact]
        public void OnlyTheFirstRunStartsTheTrialAndAnUnstartedTrialIsNotExpired()
        {
            // A store with no Start stands for a first run.
            var stored = new StoredTrial();
            var clock = new Clock { UtcNow = Start };
            var trial = new TrialService(stored, clock);

            var unstarted = trial.GetTrialStatus();
            Assert.False(unstarted.IsInitialized);
            Assert.False(unstarted.IsExpired);
            Assert.Null(stored.Start);

            // The first ensure call writes the clock's now as the start, which gives the whole 15
            // days.
            Assert.Equal((true, 15, false), Read(trial.EnsureTrialInitializedAndGetStatus()));
            clock.UtcNow = Start.AddDays(20);
            Assert.True(trial.EnsureTrialInitializedAndGetStatus().IsExpired);
            Assert.Equal(Start, stored.Start);
            // A trial length of 0 must be refused when the service is built.
            Assert.Throws<ArgumentOutOfRangeException>(() => new TrialService(stored, clock, 0));
        }

        [Fact]
        public void TheRegistryKeepsTheTrialStartInUtcUntilCleared()
        {
            // This is the machine's real registry store, so the existing start is read first and
            // written back in the finally block.
            var registry = new WindowsRegistryRepository();
            DateTime? original = registry.GetTrialStartUtc();
            try
            {
                // Saving a local-time value checks that reads convert it to UTC rather than
                // returning it as given.
                registry.SaveTrialStartUtc(Start.ToLocalTime());

                Assert.Equal(Start, registry.GetTrialStartUtc());
                Assert.Equal(DateTimeKind.Utc, registry.GetTrialStartUtc().Value.Kind);
                Assert.True(registry.HasTrialStartUtc());

                registry.ClearTrialState();

                Assert.Null(registry.GetTrialStartUtc());
                Assert.False(registry.HasTrialStartUtc());
            }
            finally
            {
                if (original.HasValue)
                    registry.SaveTrialStartUtc(original.Value);
            }
        }

        [Fact]
        public async Task CheckoutTurnsEachBadAnswerIntoItsFailure()
        {
            // Each pair answers one request in order, so the five calls below meet these five
            // answers one by one.
            using (var server = new ScriptedServer((503, "Billing is closed."), (500, ""), (200, "not json"), (200, "null"), (200, "{\"checkoutUrl\":\" \"}")))
            {
                var checkout = ServiceTests.WithSettings(server.Url, settings => new CheckoutService(settings));

                // A failing status with a text body passes that text through, while the empty 500
                // that follows gets the generic unavailable message.
                Assert.Equal("Billing is closed.", (await checkout.GetCheckoutUrl()).ErrorMessage);
                Assert.Equal("Checkout service is currently unavailable. Please try again shortly.", (await checkout.GetCheckoutUrl()).ErrorMessage);
                // Body that isn't JSON, a JSON null and a blank checkoutUrl are each expected to
                // give their own message.
                Assert.Equal("Checkout service returned an unexpected response.", (await checkout.GetCheckoutUrl()).ErrorMessage);
                Assert.Equal("Checkout service returned an empty response.", (await checkout.GetCheckoutUrl()).ErrorMessage);
                Assert.Equal("Checkout service did not return a checkout URL.", (await checkout.GetCheckoutUrl()).ErrorMessage);
            }
        }

        [Fact]
        public async Task LicensingReadsTheErrorBodyAndTurnsAnUnreadableOneIntoAnInternalError()
        {
            using (var server = new ScriptedServer((403, "{\"reasonCode\":\"LICENSE_DISABLED\",\"message\":\"Disabled.\"}"), (400, "<html>")))
            {
                var licensing = ServiceTests.WithSettings(server.Url, settings => new LicensingService(settings));

                // The same key is redeemed twice because the server gives the refusal first and
                // the HTML body second.
                var refused = await licensing.RedeemLicenseKeyAsync("QD-1", "registrationId");
                var unreadable = await licensing.RedeemLicenseKeyAsync("QD-1", "registrationId");

                // The reason code and message come from the JSON error body, and the server's 403
                // is kept.
                Assert.Equal((false, 403, LicensingErrorReasonCodes.LICENSE_DISABLED, "Disabled."), (refused.IsSuccess, refused.StatusCode, refused.ReasonCode, refused.Message));
                // An unreadable body is reported as 500 with INTERNAL_ERROR, not as the server's
                // own 400.
                Assert.Equal((false, 500, LicensingErrorReasonCodes.INTERNAL_ERROR), (unreadable.IsSuccess, unreadable.StatusCode, unreadable.ReasonCode));
            }
        }

        private static (bool Active, int? DaysRemaining, bool Expired) Read(QuariDor.Domain.Trial.TrialStatus status) =>
            (status.IsTrialActive, status.DaysRemaining, status.IsExpired);

        /// <summary>
        /// UtcNow has a setter so tests can move time between calls.
        /// </summary>
        private sealed class Clock : IDateTimeProvider
        {
            public DateTime UtcNow { get; set; }
        }

        /// <summary>
        /// Trial storage in memory; it holds no activation and can't save one.
        /// </summary>
        private sealed class StoredTrial : IWindowsRegistryRepository
        {
            /// <summary>
            /// Public so tests can seed the start and check what the service wrote.
            /// </summary>
            public DateTime? Start { get; set; }

            public DateTime? GetTrialStartUtc() => Start;
            public void SaveTrialStartUtc(DateTime trialStartUtc) => Start = trialStartUtc;
            public bool HasTrialStartUtc() => Start.HasValue;
            public bool IsActivated() => false;
            /// <summary>
            /// Throwing makes any attempt to record an activation during these trial tests fail at
            /// once.
            /// </summary>
            public void SaveActivated() => throw new NotSupportedException();
            public void ClearActivationState() { }
            public void ClearTrialState() => Start = null;
            public void ClearAllLicensingState() => Start = null;
        }
    }
}
