/*
 * Request body for redeeming a license, serialized with the keys "licenseKey" and "instanceName".
 */
using Newtonsoft.Json;

namespace QuariDor.Dtos.Dtos.Json.RedeemLicense.Request
{
    public class RedeemLicenseRequestDto
    {
        [JsonProperty("licenseKey")]
        public string LicenseKey { get; set; }

        [JsonProperty("instanceName")]
        public string InstanceName { get; set; }
    }
}
