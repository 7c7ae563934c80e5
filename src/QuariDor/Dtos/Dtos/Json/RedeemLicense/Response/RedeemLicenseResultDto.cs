/*
 * Flattened redemption outcome combining the success body's instance and license ids with the
 * error body's reason code and message.
 */
namespace QuariDor.Dtos.Dtos.Json.RedeemLicense.Response
{
    public class RedeemLicenseResultDto
    {
        public bool IsSuccess { get; set; }

        public int StatusCode { get; set; }

        public string ReasonCode { get; set; }

        public string Message { get; set; }

        public string InstanceId { get; set; }

        public string LicenseId { get; set; }
    }
}
