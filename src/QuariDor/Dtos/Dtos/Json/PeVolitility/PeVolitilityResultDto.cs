/*
 * Envelope for a P/E volatility call; on failure the mapper prefers Error.Description over
 * ErrorMessage.
 */
namespace QuariDor.Dtos.Dtos.Json.PeVolitility
{
    public sealed class PeVolitilityResultDto
    {
        public bool Success { get; set; }

        public int StatusCode { get; set; }

        public PeVolitilityResponseDto Data { get; set; }

        public PeVolitilityErrorDto Error { get; set; }

        public string ErrorMessage { get; set; }
    }
}
