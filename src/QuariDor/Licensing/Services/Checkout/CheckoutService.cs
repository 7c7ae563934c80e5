/*
 * Fetches a checkout URL from the billing backend and turns every outcome into a CheckoutResultDto
 * instead of throwing. GetCheckoutUrl sends a GET through the inherited client. ValidateResponse
 * turns a non-success status into a failure. The body is then deserialized, and
 * ValidateCheckoutDto rejects a missing object or a blank URL. Exceptions are caught and mapped to
 * fixed messages, so callers only need to check Success.
 */
using QuariDor.Dtos.Dtos.Json.Checkout;
using QuariDor.Licensing.Services.Base;
using QuariDor.Utils.ConfigurationSettings;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuariDor.Licensing.Services.Checkout
{
    /// <summary>
    /// Service responsible to handle checkout requests
    /// </summary>
    public class CheckoutService : BaseUrlService, ICheckoutService
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckoutService"/> class.
        /// </summary>
        /// <param name="config">The configuration service</param>
        public CheckoutService(IConfigurationSettings config) : base(config?.BillingServiceUrl)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Asynchronously retrieves the checkout URL from the billing service.
        /// </summary>
        /// <returns>
        /// A Task containing a CheckoutResultDto with the operation result.
        /// </returns>
        public async Task<CheckoutResultDto> GetCheckoutUrl()
        {
            // The catch clauses are tried top to bottom, so the specific exception types must stay
            // ahead of the general Exception clause to be reached.
            try
            {
                HttpResponseMessage response = await RequestCheckout();

                CheckoutResultDto errorDto = await ValidateResponse(response);
                // A non-null result means the status was not a success and already carries the
                // failure, so the body is never parsed as a checkout response.
                if (errorDto != null)
                    return errorDto;

                QuariDor.Dtos.Dtos.Json.Checkout.CheckoutResponseDto dto =
                    await DeserializeCheckoutResponse(response);

                return ValidateCheckoutDto(dto);
            }
            catch (HttpRequestException)
            {
                return Failure("Checkout service is down or unreachable. Please try again later.");
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports a timeout as a TaskCanceledException, so timeouts get their
                // own message here.
                return Failure("Checkout request timed out. Please try again.");
            }
            catch (JsonException)
            {
                return Failure("Checkout service returned an unexpected response.");
            }
            catch (Exception)
            {
                return Failure("Something went wrong while creating checkout.");
            }
        }

        #endregion

        #region Private Methods

        private Task<HttpResponseMessage> RequestCheckout()
        {
            string endpointUrl = GetCheckoutUrlEndpoint();
            return httpClient.GetAsync(endpointUrl);
        }

        private string GetCheckoutUrlEndpoint()
        {
            return $"{_baseUrl}/api/billing/create-checkout";
        }

        private static async Task<CheckoutResultDto> ValidateResponse(HttpResponseMessage response)
        {
            // Null tells GetCheckoutUrl to go on to deserialization rather than return a failure.
            if (response.IsSuccessStatusCode)
                return null;

            string errorJson = await response.Content.ReadAsStringAsync();

            if (string.IsNullOrWhiteSpace(errorJson))
                return Failure("Checkout service is currently unavailable. Please try again shortly.");

            // The raw error body becomes ErrorMessage unchanged, whether the server sent JSON or
            // plain text.
            return Failure(errorJson);
        }

        private static async Task<CheckoutResponseDto> DeserializeCheckoutResponse(HttpResponseMessage response)
        {
            string json = await response.Content.ReadAsStringAsync();
            // Malformed JSON throws a JsonException, which GetCheckoutUrl maps to the
            // unexpected-response message.
            return JsonConvert.DeserializeObject<CheckoutResponseDto>(json);
        }

        private static CheckoutResultDto ValidateCheckoutDto(CheckoutResponseDto dto)
        {
            if (dto == null)
                return Failure("Checkout service returned an empty response.");

            // A whitespace-only URL counts as missing, because LicensingManager opens
            // Data.CheckoutUrl in a browser whenever Success is true.
            if (string.IsNullOrWhiteSpace(dto.CheckoutUrl))
                return Failure("Checkout service did not return a checkout URL.");

            return Success(dto);
        }

        private static CheckoutResultDto Success(CheckoutResponseDto dto) => new CheckoutResultDto
        {
            Success = true,
            Data = dto
        };

        private static CheckoutResultDto Failure(string message) => new CheckoutResultDto
        {
            Success = false,
            ErrorMessage = message
        };

        #endregion
    }
}
