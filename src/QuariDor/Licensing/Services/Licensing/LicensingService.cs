/*
 * Redeems a license key against the licensing backend by posting the key and instance name as JSON
 * and turning the HTTP reply into a RedeemLicenseResultDto. A success reply supplies InstanceId
 * and LicenseId. Any other status keeps its status code and passes on the server's ReasonCode and
 * Message. Every exception is caught: a network failure becomes a 502 with UPSTREAM_ERROR and
 * anything else a 500 with INTERNAL_ERROR, so callers get a result rather than an exception.
 */
using QuariDor.Dtos.Dtos.Json.RedeemLicense.Request;
using QuariDor.Dtos.Dtos.Json.RedeemLicense.Response;
using QuariDor.Licensing.Services.Base;
using QuariDor.Licensing.Services.Licensing;
using QuariDor.Utils.ConfigurationSettings;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace QuariDor.Licensing.Services.Licensing
{
    /// <summary>
    /// Used to interact with the remote server for product licensing
    /// </summary>
    public class LicensingService : BaseUrlService, ILicensingService
    {
        private readonly HttpClient _httpClient;

        #region Constructor

        public LicensingService(IConfigurationSettings config, HttpClient httpClient = null) : base(config?.LicensingServiceUrl)
        {
            // An injected client is used as given, otherwise a new one is created. A null config
            // makes the base constructor throw before this line runs.
            _httpClient = (httpClient ?? new HttpClient());
        }

        #endregion

        #region Public Methods
        public async Task<RedeemLicenseResultDto> RedeemLicenseKeyAsync(string licenseKey, string instanceName)
        {

            RedeemLicenseRequestDto requestDto = new RedeemLicenseRequestDto
            {
                LicenseKey = licenseKey,
                InstanceName = instanceName
            };

            string endpointUrl = $"{_baseUrl}/api/license/redeem";

            try
            {
                // Serialization sits inside the try, so a failure here is also returned as a 500
                // result.
                string requestDtoSerialized = JsonConvert.SerializeObject(requestDto);
                var requestContent = new StringContent(requestDtoSerialized, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await _httpClient.PostAsync(endpointUrl, requestContent);
                // The body is read before the status check because both the success and the error
                // branch deserialize it.
                string responseContent = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    var successResponse = JsonConvert.DeserializeObject<RedeemLicenseSuccessResponseDto>(responseContent);

                    // The null-conditional reads stop a body that deserializes to null from
                    // throwing; IsSuccess then stays true with null ids.
                    return new RedeemLicenseResultDto
                    {
                        IsSuccess = true,
                        StatusCode = (int)response.StatusCode,
                        InstanceId = successResponse?.InstanceId,
                        LicenseId = successResponse?.LicenseId
                    };
                }

                var errorResponse = JsonConvert.DeserializeObject<RedeemLicenseErrorResponseDto>(responseContent);

                // The server's status code is kept, so a 404 reply yields StatusCode 404 with
                // whatever ReasonCode the body held.
                return new RedeemLicenseResultDto
                {
                    IsSuccess = false,
                    StatusCode = (int)response.StatusCode,
                    ReasonCode = errorResponse?.ReasonCode,
                    Message = errorResponse?.Message
                };
            }
            catch (HttpRequestException)
            {
                // Network / service unavailable
                return new RedeemLicenseResultDto
                {
                    IsSuccess = false,
                    StatusCode = 502,
                    ReasonCode = LicensingErrorReasonCodes.UPSTREAM_ERROR,
                    Message = "Failed calling licensing service."
                };
            }
            catch (Exception)
            {
                // Timeouts, malformed JSON and any other non-network failure end up here.
                return new RedeemLicenseResultDto
                {
                    IsSuccess = false,
                    StatusCode = 500,
                    ReasonCode = LicensingErrorReasonCodes.INTERNAL_ERROR,
                    Message = "Unexpected error."
                };
            }
        }

        #endregion
    }
}
