using QuariDor.Domain.Judgement.CutoffEntry;
using QuariDor.Domain.Judgement.Request;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace QuariDor.Domain.Judgement.Request
{
    /// <summary>
    /// Grades text by exact match against per-band word lists; serialized with the "FixedRange"
    /// discriminator.
    /// </summary>
    public sealed class FixedRangeJudgementRequest : IJudgementRequest
    {
        public string RequestType => "FixedRange";

        // ARGB white (opaque)
        private const uint White = 0xFFFFFFFF;

        // Band → color lookup for FixedRange requests
        private static readonly IReadOnlyDictionary<Band, Func<FixedRangeJudgementRequest, uint>> ColorGetters =
            new Dictionary<Band, Func<FixedRangeJudgementRequest, uint>>
            {
            { Band.Great, r => r.GreatCutoffEntry?.Color ?? White },
            { Band.Good,  r => r.GoodCutoffEntry?.Color  ?? White },
            { Band.Weak,  r => r.WeakCutoffEntry?.Color  ?? White },
            { Band.Poor,  r => r.PoorCutoffEntry?.Color  ?? White },
            };

        /// <summary>
        /// Returns the color to use for a given band,
        /// or white if the band has no defined value.
        /// </summary>
        public uint GetColor(Band band)
        {
            // Missing entries fall back to white, unlike the measured request, which falls back to
            // the band defaults.
            if (ColorGetters.TryGetValue(band, out var getter))
                return getter(this);

            return White; // default for Band.None or unmapped bands
        }

        public FixedRangeCutoffEntry GreatCutoffEntry { get; set; }
        public FixedRangeCutoffEntry GoodCutoffEntry { get; set; }
        public FixedRangeCutoffEntry WeakCutoffEntry { get; set; }
        public FixedRangeCutoffEntry PoorCutoffEntry { get; set; }

        public Band Evaluate(object rawValue)
        {
            // 1. Handle null input
            if (rawValue is null)
                return Band.Empty;

            // 2. Convert to string
            string value = rawValue.ToString();
            // Whitespace-only text counts as blank, like null.
            if (string.IsNullOrWhiteSpace(value))
                return Band.Empty;

            // 3. Check each band using SmartContains
            if (GreatCutoffEntry?.SmartContainsCheck(value) == true)
                return Band.Great;

            // Bands are tried from Great down, so a value listed in two bands takes the higher
            // one.
            if (GoodCutoffEntry?.SmartContainsCheck(value) == true)
                return Band.Good;

            if (WeakCutoffEntry?.SmartContainsCheck(value) == true)
                return Band.Weak;

            // A missing entry never matches; text found in no list yields None rather than Poor.
            if (PoorCutoffEntry?.SmartContainsCheck(value) == true)
                return Band.Poor;

            // 4. No matches → no band
            return Band.None;
        }
    }
}
