/*
 * Newtonsoft.Json binds the response's "checkoutUrl" field to CheckoutUrl.
 */
using Newtonsoft.Json;

namespace QuariDor.Dtos.Dtos.Json.Checkout
{
    public sealed class CheckoutResponseDto
    {
        [JsonProperty("checkoutUrl")]
        public string CheckoutUrl { get; set; }
    }
}
