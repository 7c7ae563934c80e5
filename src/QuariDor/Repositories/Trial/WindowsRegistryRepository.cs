/*
 * Stores trial and activation state under HKEY_CURRENT_USER\Software\QuariDor\Licensing. The trial
 * start is kept as a round-trip "O" UTC string and activation as a DWord 1. Readers open the key
 * read-only and treat a missing key, a missing value or an unreadable value as no trial start or
 * not activated. Writers create the key on demand, and the Clear methods delete single values or
 * the whole key without failing when it is absent.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace QuariDor.Repositories.Trial
{
    public sealed class WindowsRegistryRepository : IWindowsRegistryRepository
    {
        private const string BasePath = @"Software\QuariDor\Licensing";
        private const string TrialStartUtcValueName = "TrialStartUtc";
        private const string IsActivatedValueName = "IsActivated";

        public DateTime? GetTrialStartUtc()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(BasePath, writable: false))
            {
                if (key == null)
                    return null;

                object raw = key.GetValue(TrialStartUtcValueName);
                if (raw == null)
                    return null;

                string value = raw.ToString();
                if (string.IsNullOrWhiteSpace(value))
                    return null;

                DateTime parsed;
                // Only the exact round-trip format is accepted; any other text yields null. With
                // these styles, a value without an offset is read as UTC, and one carrying an
                // offset such as +02:00 is shifted to UTC, two hours earlier.
                if (DateTime.TryParseExact(
                        value,
                        "O",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
                        out parsed))
                {
                    return DateTime.SpecifyKind(parsed, DateTimeKind.Utc);
                }

                return null;
            }
        }

        public void SaveTrialStartUtc(DateTime trialStartUtc)
        {
            // A Local or Unspecified value is converted with ToUniversalTime, which treats
            // Unspecified as local time.
            DateTime utc = trialStartUtc.Kind == DateTimeKind.Utc
                ? trialStartUtc
                : trialStartUtc.ToUniversalTime();

            using (var key = Registry.CurrentUser.CreateSubKey(BasePath))
            {
                if (key == null)
                    throw new InvalidOperationException("Unable to create or open registry key at HKCU\\" + BasePath + ".");

                // The "O" format keeps all fractional ticks and the Z designator, so
                // GetTrialStartUtc reads back the same instant.
                key.SetValue(
                    TrialStartUtcValueName,
                    utc.ToString("O", CultureInfo.InvariantCulture),
                    RegistryValueKind.String);
            }
        }

        public bool HasTrialStartUtc()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(BasePath, writable: false))
            {
                if (key == null)
                    return false;

                // Returns true for any stored value, even one that GetTrialStartUtc cannot parse.
                return key.GetValue(TrialStartUtcValueName) != null;
            }
        }

        public bool IsActivated()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(BasePath, writable: false))
            {
                if (key == null)
                    return false;

                object raw = key.GetValue(IsActivatedValueName);
                if (raw == null)
                    return false;

                // SaveActivated writes a DWord, which reads back as an int. Only 1 counts, so 0 or
                // 2 mean not activated.
                if (raw is int)
                    return ((int)raw) == 1;

                // Other value kinds, such as strings, are accepted as "1" or as "true"/"false" in
                // any case. Anything else is false.
                string value = raw.ToString();
                if (string.Equals(value, "1", StringComparison.OrdinalIgnoreCase))
                    return true;

                bool parsed;
                if (bool.TryParse(value, out parsed))
                    return parsed;

                return false;
            }
        }

        public void SaveActivated()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(BasePath))
            {
                if (key == null)
                    throw new InvalidOperationException("Unable to create or open registry key at HKCU\\" + BasePath + ".");

                key.SetValue(IsActivatedValueName, 1, RegistryValueKind.DWord);
            }
        }

        public void ClearTrialState()
        {
            DeleteValueIfExists(TrialStartUtcValueName);
        }

        public void ClearActivationState()
        {
            DeleteValueIfExists(IsActivatedValueName);
        }

        public void ClearAllLicensingState()
        {
            // Removes the Licensing key together with any subkeys. A missing key is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(BasePath, throwOnMissingSubKey: false);
        }

        private void DeleteValueIfExists(string valueName)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(BasePath, writable: true))
            {
                // A missing key or value is ignored, so clearing twice does no harm.
                if (key == null)
                    return;

                key.DeleteValue(valueName, throwOnMissingValue: false);
            }
        }
    }
}
