/*
 * Declares licensing state storage: a UTC trial start time that may be absent, an activation flag,
 * and clearing trial, activation or all state.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

using static System.Globalization.CultureInfo;

namespace QuariDor.Repositories.Trial {
    public interface IWindowsRegistryRepository {
        DateTime? GetTrialStartUtc();
        void SaveTrialStartUtc(DateTime trialStartUtc);
        bool HasTrialStartUtc();
        bool IsActivated();
        void SaveActivated();
        void ClearActivationState();
        void ClearTrialState();
        void ClearAllLicensingState();
    }
}
