/*
 * Immutable snapshot of a trial's state; every value is supplied by the caller and none is
 * computed or cross-checked here.
 */
using System;

namespace QuariDor.Domain.Trial
{
    public sealed class TrialStatus
    {
        public bool IsInitialized { get; }
        public DateTime? TrialStartUtc { get; }
        public DateTime CurrentUtc { get; }
        public int TrialLengthDays { get; }
        public bool IsTrialActive { get; }
        public DateTime? TrialEndUtc { get; }
        public int? DaysRemaining { get; }

        public TrialStatus(
            bool isInitialized,
            DateTime? trialStartUtc,
            DateTime currentUtc,
            int trialLengthDays,
            bool isTrialActive,
            DateTime? trialEndUtc,
            int? daysRemaining)
        {
            IsInitialized = isInitialized;
            TrialStartUtc = trialStartUtc;
            CurrentUtc = currentUtc;
            TrialLengthDays = trialLengthDays;
            IsTrialActive = isTrialActive;
            TrialEndUtc = trialEndUtc;
            DaysRemaining = daysRemaining;
        }

        /// <summary>
        /// Expiry requires initialization, e.g. IsInitialized false with IsTrialActive false gives
        /// IsExpired false, while true with false gives true.
        /// </summary>
        public bool IsExpired => IsInitialized && !IsTrialActive;
    }
}
