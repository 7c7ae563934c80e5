/*
 * Error body of a license redemption, binding the "reasonCode" and "message" JSON fields by
 * attribute.
 */
using Newtonsoft.Json;

namespace QuariDor.Dtos.Dtos.Json.RedeemLicense.Response
{
    public class RedeemLicenseErrorResponseDto
    {
        [JsonProperty("reasonCode")]
        public string ReasonCode { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
