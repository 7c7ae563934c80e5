using QuariDor.Domain.Trial;
using QuariDor.Licensing.Services.Time;
using QuariDor.Repositories.Trial;
using QuariDor.Utils.Extensions;
using System;

namespace QuariDor.Licensing.Services.Trial
{
    /// <summary>
    /// Manages the trial lifecycle for the application.
    /// Trial timing is tied to the first startup time.
    /// Timestamps are stored and evaluated in UTC
    /// </summary>
    public sealed class TrialService : ITrialService
    {
        /// <summary>
        /// The trial start time is persisted through this repository. That lets the trial outlive
        /// restarts of the app.
        /// </summary>
        private readonly IWindowsRegistryRepository _windowsRegistryRepository;
        private readonly int _trialLengthDays;
        private readonly IDateTimeProvider _dateTimeProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrialService"/> class.
        /// </summary>
        /// <param name="windowsRegistryRepository">Repository used to access trial persistence.</param>
        /// <param name="trialLengthDays">Length of the trial in days.</param>
        /// <param name="dateTimeProvider">Provides the current UTC time</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="windowsRegistryRepository"/> or <paramref name="dateTimeProvider"/>is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if <paramref name="trialLengthDays"/> is less than or equal to zero.
        /// </exception>
        public TrialService(IWindowsRegistryRepository windowsRegistryRepository, IDateTimeProvider dateTimeProvider, int trialLengthDays = 15)
        {
            windowsRegistryRepository.IfNullThrowArgumentNullException();
            dateTimeProvider.IfNullThrowArgumentNullException();

            _windowsRegistryRepository = windowsRegistryRepository;
            _dateTimeProvider = dateTimeProvider;

            // Validation of the length comes after the fields are assigned, but an exception still
            // prevents any instance from being used.
            if (trialLengthDays <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(trialLengthDays),
                    "Trial length must be greater than zero.");
            }

            _trialLengthDays = trialLengthDays;
        }

        #region Public Methods

        /// <summary>
        /// Ensures that the current trial is initialized
        /// in the system and returns the trial status at
        /// the current time.
        /// </summary>
        /// <returns>The current trial status.</returns>
        public TrialStatus EnsureTrialInitializedAndGetStatus()
        {
            // A missing start time marks a first run. It is only then that the current time is
            // written, so later calls keep the original start.
            DateTime? trialStartUtc = _windowsRegistryRepository.GetTrialStartUtc();

            if (!trialStartUtc.HasValue)
            {
                // The time saved and the time used for evaluation come from two separate UtcNow
                // reads. They may differ by a tiny amount, which never affects the day count.
                DateTime nowUtc = _dateTimeProvider.UtcNow;
                _windowsRegistryRepository.SaveTrialStartUtc(nowUtc);
                trialStartUtc = nowUtc;
            }

            DateTime effectiveTrialStart = trialStartUtc.Value;
            DateTime currentUtc = _dateTimeProvider.UtcNow;

            return BuildTrialStatus(effectiveTrialStart, currentUtc);
        }

        /// <summary>
        /// Gets the current trial status without initializing
        /// a new trial if one does not already exist.
        /// </summary>
        /// <returns>The current trial status.</returns>
        public TrialStatus GetTrialStatus()
        {
            // Unlike the method above, this never writes to storage. An uninitialized trial
            // reports not within window and null remaining days.
            DateTime? trialStartUtc = _windowsRegistryRepository.GetTrialStartUtc();
            DateTime currentUtc = _dateTimeProvider.UtcNow;

            if (!trialStartUtc.HasValue)
            {
                return new TrialStatus(
                    isInitialized: false,
                    trialStartUtc: null,
                    currentUtc: currentUtc,
                    trialLengthDays: _trialLengthDays,
                    isTrialActive: false,
                    trialEndUtc: null,
                    daysRemaining: null);
            }

            return BuildTrialStatus(trialStartUtc.Value, currentUtc);
        }

        /// <summary>
        /// Builds a trial status instance for the supplied
        /// trial start and current times.
        /// </summary>
        /// <param name="trialStartUtc">The UTC trial start time.</param>
        /// <param name="nowUtc">The current UTC time.</param>
        /// <returns>A populated <see cref="TrialStatus"/> instance.</returns>
        private TrialStatus BuildTrialStatus(DateTime trialStartUtc, DateTime nowUtc)
        {
            // A start time read back without Utc kind is converted with ToUniversalTime. That
            // treats Local and Unspecified values as local time.
            DateTime normalizedTrialStartUtc = trialStartUtc.Kind == DateTimeKind.Utc
                ? trialStartUtc
                : trialStartUtc.ToUniversalTime();

            // Example: a start of 1 March 10:00 UTC with a length of 15 gives an end of 16 March
            // 10:00 UTC. The end itself counts as outside the window.
            DateTime trialEndUtc = normalizedTrialStartUtc.AddDays(_trialLengthDays);
            bool isWithinTrialWindow = nowUtc < trialEndUtc;

            int? remainingDays = null;
            if (isWithinTrialWindow)
            {
                // Use fractional + ceiling to avoid showing 0 for part of a day.
                double remainingTotalDays = (trialEndUtc - nowUtc).TotalDays;
                // Example: 2.1 days left shows as 3. Five minutes left shows as 1, never 0, while
                // the window is still open.
                remainingDays = (int)Math.Ceiling(remainingTotalDays);
            }
            else
            {
                // Once expired, remaining days is 0 rather than negative. A start time in the
                // future gives a remaining count above the trial length.
                remainingDays = 0;
            }

            return new TrialStatus(
                isInitialized: true,
                trialStartUtc: normalizedTrialStartUtc,
                currentUtc: nowUtc,
                trialLengthDays: _trialLengthDays,
                isTrialActive: isWithinTrialWindow,
                trialEndUtc: trialEndUtc,
                daysRemaining: remainingDays);
        }

        /// <summary>
        /// Clears all persisted trial state, allowing
        /// a new trial to begin on the next startup.
        /// </summary>
        public void ClearTrialState()
        {
            // After clearing, the next call to EnsureTrialInitializedAndGetStatus starts a fresh
            // full-length trial.
            _windowsRegistryRepository.ClearTrialState();
        }

        #endregion
    }
}
