/*
 * Maps raw cell values to bands and bands to colors; JSON reading picks the implementation by its
 * requestType value.
 */
using Newtonsoft.Json;


namespace QuariDor.Domain.Judgement.Request
{
    [JsonConverter(typeof(JsonSubTypes.JsonSubtypes), "requestType")]
    [JsonSubTypes.JsonSubtypes.KnownSubType(typeof(MeasuredJudgementRequest), "Measured")]
    [JsonSubTypes.JsonSubtypes.KnownSubType(typeof(FixedRangeJudgementRequest), "FixedRange")]
    public interface IJudgementRequest
    {
        Band Evaluate(object rawValue);
        uint GetColor(Band band);
    }
}
