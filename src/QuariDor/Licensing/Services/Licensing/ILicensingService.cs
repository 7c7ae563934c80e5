using QuariDor.Dtos.Dtos.Json.RedeemLicense.Response;
using System.Threading.Tasks;

namespace QuariDor.Licensing.Services.Licensing
{
    /// <summary>
    /// Used to interact with the remote server for product licensing
    /// </summary>
    public interface ILicensingService
    {
        /// <summary>
        /// Redeems a license key on the server
        /// </summary>
        /// <param name="licenseKey">The license key to redeem.</param>
        /// <param name="instanceName">The name of the instance being activated.</param>
        /// <returns>The result of the redeem operation.</returns>
        Task<RedeemLicenseResultDto> RedeemLicenseKeyAsync(string licenseKey, string instanceName);
    }

    /// <summary>
    /// These strings are the reason codes carried in RedeemLicenseResultDto. UPSTREAM_ERROR and
    /// INTERNAL_ERROR are set locally by LicensingService, and the rest come from the server's
    /// error body.
    /// </summary>
    public static class LicensingErrorReasonCodes
    {
        public const string BAD_REQUEST = "BAD_REQUEST";
        public const string INVALID_LICENSE = "INVALID_LICENSE";
        public const string LICENSE_DISABLED = "LICENSE_DISABLED";
        public const string LICENSE_EXPIRED = "LICENSE_EXPIRED";
        public const string ACTIVATION_LIMIT_REACHED = "ACTIVATION_LIMIT_REACHED";
        public const string UPSTREAM_ERROR = "UPSTREAM_ERROR";
        public const string INTERNAL_ERROR = "INTERNAL_ERROR";
    }

}
