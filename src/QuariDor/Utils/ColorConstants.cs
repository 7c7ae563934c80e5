/*
 * Default fill colors per band, plus a lookup that returns the matching default for any band
 * value.
 */
using QuariDor.Domain.Judgement;


namespace QuariDor.Utils
{
    public static class ColorConstants
    {
        /// <summary>
        /// MeasuredJudgementRequest falls back to these when a band's cutoff entry is null.
        /// </summary>
        public const uint DEFAULT_COLOR_POOR   = 0xF7C7AC;
        public const uint DEFAULT_COLOR_WEAK   = 0xF2CEEF;
        public const uint DEFAULT_COLOR_GOOD   = 0xDAF2D0;
        public const uint DEFAULT_COLOR_GREAT  = 0x8ED973;
        
        // ARGB white (opaque)
        private const uint White = 0xFFFFFFFF;

        /// <summary>
        /// Returns the default color associated with the given band.
        /// </summary>
        public static uint GetDefaultColorForBand(Band band)
        {
            // Empty, None and any other value outside the four scored bands all give opaque white,
            // the same value both request classes return for bands without a color getter.
            switch (band)
            {
                case Band.Empty:
                    return White;               // Empty → no fill
                case Band.Poor:
                    return DEFAULT_COLOR_POOR;
                case Band.Weak:
                    return DEFAULT_COLOR_WEAK;
                case Band.Good:
                    return DEFAULT_COLOR_GOOD;
                case Band.Great:
                    return DEFAULT_COLOR_GREAT;
                case Band.None:
                    return White;               // None → no fill
                default:
                    return White;               // Safe fallback
            }
        }
    }
}
