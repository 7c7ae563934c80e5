/*
 * Binds the error payload's "description" field through a Newtonsoft.Json attribute.
 */
using Newtonsoft.Json;

namespace QuariDor.Dtos.Dtos.Json.PeVolitility
{
    public sealed class PeVolitilityErrorDto
    {
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
