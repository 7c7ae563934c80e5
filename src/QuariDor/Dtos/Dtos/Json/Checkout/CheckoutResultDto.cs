/*
 * Outcome of a checkout call: a success flag, the response data, or an error message.
 */
namespace QuariDor.Dtos.Dtos.Json.Checkout
{
    public class CheckoutResultDto
    {
        public bool Success { get; set; }

        public CheckoutResponseDto Data { get; set; }

        public string ErrorMessage { get; set; }
    }
}
