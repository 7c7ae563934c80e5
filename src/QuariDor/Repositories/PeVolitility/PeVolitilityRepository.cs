/*
 * Fetches PeVolitility data for a date and stock symbol from an HTTP service whose base address
 * comes from configuration. A success status is deserialized into Data. Any other status keeps the
 * status code, a best-effort parsed error DTO and the raw body. HTTP, cancellation and JSON
 * exceptions are not thrown to the caller; Failure turns them into results with status 502, 504 or
 * 500.
 */
using QuariDor.Dtos.Dtos.Json.PeVolitility;
using QuariDor.Utils.ConfigurationSettings;
using QuariDor.Utils.Extensions;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuariDor.Repositories.PeVolitility
{
    public sealed class PeVolitilityRepository : IPeVolitilityRepository
    {
        private readonly string _baseUrl;
        private readonly HttpClient _httpClient;

        public PeVolitilityRepository(
            IConfigurationSettings config,
            HttpClient httpClient = null)
        {
            config.IfNullThrowArgumentNullException();

            // A missing or blank service URL fails at construction rather than on the first
            // request.
            if (string.IsNullOrWhiteSpace(config.PeVolitilityServiceUrl))
                throw new ArgumentNullException(nameof(config.PeVolitilityServiceUrl));

            // Trailing slashes are removed so that appending "/peVolitility/" in BuildEndpoint
            // never doubles the slash. "base/" and "base" therefore give the same endpoint.
            _baseUrl = config.PeVolitilityServiceUrl.TrimEnd('/');
            // Without an injected client, a private HttpClient is created. Its timeout surfaces as
            // the TaskCanceledException handled below.
            _httpClient = httpClient ?? new HttpClient();
        }

        public async Task<PeVolitilityResultDto> GetPeVolitilityAsync(
            string date,
            string stockSymbol)
        {
            try
            {
                HttpResponseMessage response =
                    await _httpClient.GetAsync(
                        BuildEndpoint(
                            date,
                            stockSymbol));

                string content =
                    await response.Content.ReadAsStringAsync();

                // Any 2xx status counts as success, and the actual code is recorded in StatusCode
                // in both branches.
                if (response.IsSuccessStatusCode)
                {
                    return new PeVolitilityResultDto
                    {
                        Success = true,

                        StatusCode = (int)response.StatusCode,

                        Data =
                            JsonConvert
                                .DeserializeObject<PeVolitilityResponseDto>(
                                    content)
                    };
                }

                // Non-success bodies are parsed as an error DTO and also kept as raw text; a
                // non-JSON body, such as a proxy's page, leaves Error null.
                return new PeVolitilityResultDto
                {
                    Success = false,

                    StatusCode = (int)response.StatusCode,

                    Error =
                        JsonConvert
                            .DeserializeObject<PeVolitilityErrorDto>(
                                content,
                                new JsonSerializerSettings { Error = (sender, args) => args.ErrorContext.Handled = true }),

                    ErrorMessage = content
                };
            }
            catch (HttpRequestException ex)
            {
                // Network-level failures, such as DNS or connection errors, are reported as 502
                // with the exception message.
                return Failure(
                    HttpStatusCode.BadGateway,
                    ex.Message);
            }
            catch (TaskCanceledException ex)
            {
                // HttpClient timeouts and cancellations arrive as TaskCanceledException and are
                // reported as 504.
                return Failure(
                    HttpStatusCode.GatewayTimeout,
                    ex.Message);
            }
            catch (JsonException ex)
            {
                // A JsonException from deserialization, such as a success body that is not valid
                // JSON, is reported as 500 with no Data.
                return Failure(
                    HttpStatusCode.InternalServerError,
                    ex.Message);
            }
        }

        private string BuildEndpoint(
            string date,
            string stockSymbol)
        {
            // Both values are escaped as whole path segments. A symbol like "A/B" becomes "A%2FB",
            // so it cannot add a path level.
            return
                _baseUrl +
                "/peVolitility/" +
                Uri.EscapeDataString(date) +
                "/" +
                Uri.EscapeDataString(stockSymbol);
        }

        /// <summary>
        /// Builds a result with no Data or Error, for exceptions where there is no usable response
        /// body.
        /// </summary>
        private static PeVolitilityResultDto Failure(
            HttpStatusCode statusCode,
            string message)
        {
            return new PeVolitilityResultDto
            {
                Success = false,

                StatusCode = (int)statusCode,

                ErrorMessage = message
            };
        }
    }
}
