using QuariDor.Domain.Judgement.CutoffEntry;
using QuariDor.Domain.Judgement.CutoffEntry.General;
using QuariDor.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace QuariDor.Domain.Judgement.Request
{
    /// <summary>
    /// Grades numbers against cutoffs; serialized with the "Measured" discriminator.
    /// </summary>
    public sealed class MeasuredJudgementRequest : IJudgementRequest
    {
        public string RequestType => "Measured";

        // ARGB white (opaque)
        private const uint White = 0xFFFFFFFF;

        // Band → color lookup for Numeric requests
        private static readonly IReadOnlyDictionary<Band, Func<MeasuredJudgementRequest, uint>> ColorGetters =
            new Dictionary<Band, Func<MeasuredJudgementRequest, uint>>
            {
                { Band.Great, r => r.GreatCutoffEntry?.Color ?? ColorConstants.DEFAULT_COLOR_GREAT },
                { Band.Good,  r => r.GoodCutoffEntry?.Color  ?? ColorConstants.DEFAULT_COLOR_GOOD  },
                { Band.Weak,  r => r.WeakCutoffEntry?.Color  ?? ColorConstants.DEFAULT_COLOR_WEAK  },
                { Band.Poor,  r => r.PoorCutoffEntry?.Color  ?? ColorConstants.DEFAULT_COLOR_POOR  },
            };

        /// <summary>
        /// Returns the color to use for a given band,
        /// or white if the band has no defined value.
        /// </summary>
        public uint GetColor(Band band)
        {
            if (ColorGetters.TryGetValue(band, out var getter))
                return getter(this);

            // Empty and None have no getter and render white.
            return White; // default for Band.None or unmapped bands
        }

        // not exclusive to json constructor, but used by json deserializeer.
        [JsonConstructor]
        private MeasuredJudgementRequest()
        {
            // intentionally left blank
        }

        /// <summary>
        /// The public constructor leaves all cutoff entries null until they are set.
        /// </summary>
        public MeasuredJudgementRequest(JudgementKind judgementKind)
        {
            this.JudgementKind = judgementKind;
        }

        public JudgementKind JudgementKind { get; set; }

        public NumericCutoffEntry GreatCutoffEntry { get; set; }
        public NumericCutoffEntry GoodCutoffEntry { get; set; }
        public NumericCutoffEntry WeakCutoffEntry { get; set; }
        public PoorJudgementCutoffEntry PoorCutoffEntry { get; set; }

        /// <summary>
        /// Only null or an empty string count as blank; whitespace goes on to numeric coercion.
        /// </summary>
        public Band Evaluate(object rawValue)
        {
            // 1. Blank input → Empty
            if (rawValue is null || rawValue.ToString() == "")
                return Band.Empty;

            // 2. Non-numeric → None
            double? maybeValue = ValueCoercion.ToNullableDouble(rawValue);

            // Text that does not convert to a number gets None, so it is left distinct from Poor.
            if (!maybeValue.HasValue)
                return Band.None;

            double x = maybeValue.Value;

            // 3. Performance mode
            if (this.JudgementKind != JudgementKind.Cost)
                return EvaluatePerformance(x);

            // 4. Cost mode
            return EvaluateCost(x);
        }

        /// <summary>
        /// With cutoffs 10/5/2: 12 gives Great, 5 gives Good, 1 gives Poor.
        /// </summary>
        private Band EvaluatePerformance(double x)
        {
            // Performance: higher is better
            // Check Great → Good → Weak → Poor
            if (x >= GreatCutoffEntry?.CutoffValue)
                return Band.Great;

            // Comparing with a null cutoff is false in C#, so a missing entry is skipped rather
            // than matched.
            if (x >= GoodCutoffEntry?.CutoffValue)
                return Band.Good;

            if (x >= WeakCutoffEntry?.CutoffValue)
                return Band.Weak;

            // Default → Poor
            return Band.Poor;
        }

        /// <summary>
        /// With cutoffs 10/20/30: 10 gives Great, 25 gives Weak, 31 gives Poor.
        /// </summary>
        private Band EvaluateCost(double x)
        {
            // Cost mode: lower is better
            // Check Great → Good → Weak → Poor
            if (x <= GreatCutoffEntry?.CutoffValue)
                return Band.Great;

            if (x <= GoodCutoffEntry?.CutoffValue)
                return Band.Good;

            // Poor has no cutoff of its own; every value past the Weak cutoff lands there.
            if (x <= WeakCutoffEntry?.CutoffValue)
                return Band.Weak;

            // Default → Poor
            return Band.Poor;
        }
    }
}
