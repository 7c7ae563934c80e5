/*
 * Central JSON conversion and type-dispatch helpers for IJudgementRequest. Serialize and
 * deserialize share the static Settings unless the caller passes its own, so a payload written
 * with custom settings should be read back with the same ones. The remaining helpers narrow a
 * deserialized interface to a concrete request type: TryAs returns false on a mismatch, AsOrThrow
 * throws with a descriptive message, and Match hands the request to one of two callbacks.
 */
using System;
using QuariDor.Domain.Judgement.Request;
using Newtonsoft.Json;

namespace QuariDor.Dtos.Mappers.Json
{
    public static class JudgementRequestJsonMapper
    {
        // Use ONE place for settings so serialization/deserialization stays consistent.
        // - NullValueHandling.Ignore: keeps JSON smaller & avoids nulls for optional props
        public static readonly JsonSerializerSettings Settings =
            new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Formatting.None
            };

        public static string SerializeJudgementRequest(
            IJudgementRequest request,
            JsonSerializerSettings settings = null)
        {
            // A null request is rejected up front rather than written out as the JSON literal
            // null.
            if (request == null) throw new ArgumentNullException(nameof(request));

            return JsonConvert.SerializeObject(request, settings ?? Settings);
        }

        public static IJudgementRequest DeserializeJudgementRequest(
            string json,
            JsonSerializerSettings settings = null)
        {
            if (string.IsNullOrWhiteSpace(json))
                throw new ArgumentException("JSON is null/empty.", nameof(json));

            // Targets an interface; the JsonSubtypes converter on IJudgementRequest picks the
            // concrete type from "requestType", so the shared Settings need no type handling.
            var value = JsonConvert.DeserializeObject<IJudgementRequest>(json, settings ?? Settings);

            // Input such as the JSON literal null parses without error but yields null, so it is
            // turned into an exception here and callers never receive null.
            if (value == null)
                throw new InvalidOperationException("JSON did not deserialize to an IJudgementRequest.");

            return value;
        }

        public static bool TryAs<T>(IJudgementRequest request, out T typed)
            where T : class, IJudgementRequest
        {
            // A null request gives false with typed set to null, without throwing.
            typed = request as T;
            return typed != null;
        }

        public static T AsOrThrow<T>(IJudgementRequest request, string context = null)
            where T : class, IJudgementRequest
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            if (request is T typed)
                return typed;

            // E.g. expecting MeasuredJudgementRequest but getting FixedRangeJudgementRequest gives
            // a message naming both full type names, with " Context: ..." appended when context is
            // not blank.
            var msg = $"Expected {typeof(T).FullName} but got {request.GetType().FullName}.";
            if (!string.IsNullOrWhiteSpace(context))
                msg += " Context: " + context;

            throw new InvalidOperationException(msg);
        }


        // Simple "switch" helper over the known request types.
        public static TResult Match<TResult>(
            IJudgementRequest request,
            Func<MeasuredJudgementRequest, TResult> measured,
            Func<FixedRangeJudgementRequest, TResult> fixedRange)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            if (measured == null) throw new ArgumentNullException(nameof(measured));
            if (fixedRange == null) throw new ArgumentNullException(nameof(fixedRange));

            // Any other IJudgementRequest implementation falls to default and throws
            // NotSupportedException, so a new request type is not handled until it gets its own
            // case here.
            switch (request)
            {
                case MeasuredJudgementRequest typed:
                    return measured(typed);

                case FixedRangeJudgementRequest typed:
                    return fixedRange(typed);

                default:
                    throw new NotSupportedException(
                        $"Unknown {nameof(IJudgementRequest)} type: {request.GetType().FullName}");
            }
        }
    }
}
