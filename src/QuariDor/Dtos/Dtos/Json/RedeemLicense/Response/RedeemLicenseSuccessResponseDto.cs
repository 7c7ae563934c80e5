/*
 * Success body of a license redemption, binding "instanceId" and "licenseId" from the JSON
 * response.
 */
using Newtonsoft.Json;

namespace QuariDor.Dtos.Dtos.Json.RedeemLicense.Response
{
    public class RedeemLicenseSuccessResponseDto
    {
        [JsonProperty("instanceId")]
        public string InstanceId { get; set; }

        [JsonProperty("licenseId")]
        public string LicenseId { get; set; }
    }
}
