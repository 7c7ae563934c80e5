/*
 * Data holders for a stock's Pe volatility figures and for the outcome of fetching them. Every
 * figure in PeVolitility is nullable or a reference, so any of them can be absent and consumers
 * must check each one before use. PeVolitilityResult wraps those figures with a success flag and a
 * status code. Its two factory methods each fill only one of Data and ErrorMessage, leaving the
 * other null.
 */
using System;

namespace QuariDor.Domain.PeVolitility
{
    public sealed class PeVolitility
    {
        public string StockSymbol { get; set; }
        public double? MinPe52Week { get; set; }
        public double? MaxPe52Week { get; set; }
        public double? CurrentPe { get; set; }
        public double? CurrentPositionPercent { get; set; }
        public string CurrentPositionAscii { get; set; }
        public double? Pe52WeekPercentile { get; set; }

        /// <summary>
        /// Each bound and day count is its own nullable field, so a low bound may be set while the
        /// matching high bound is not.
        /// </summary>
        public double? CurrentPeBandLow { get; set; }
        public double? CurrentPeBandHigh { get; set; }
        public int? DaysInCurrentPeBand { get; set; }
        public double? DaysInCurrentPeBandPercent { get; set; }
        public double? MostCommonPeBandLow { get; set; }
        public double? MostCommonPeBandHigh { get; set; }
        public int? MostCommonPeBandDays { get; set; }
        public double? MostCommonPeBandPercent { get; set; }
        public string CurrentBandVsCommonBand { get; set; }
        public string PeBehaviorSignal { get; set; }
        public string PeBehaviorInterpretation { get; set; }
        public DateTime? DateRun { get; set; }
        public int? DatesAnalyzed { get; set; }
    }

    public sealed class PeVolitilityResult
    {
        public bool Success { get; set; }
        public int StatusCode { get; set; }
        public PeVolitility Data { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Success result: Data is set and ErrorMessage stays null.
        /// </summary>
        public static PeVolitilityResult Succeeded(int statusCode, PeVolitility data)
        {
            return new PeVolitilityResult
            {
                Success = true,
                StatusCode = statusCode,
                Data = data
            };
        }

        /// <summary>
        /// Failure result: ErrorMessage is set and Data stays null, so callers test Success before
        /// reading Data.
        /// </summary>
        public static PeVolitilityResult Failed(int statusCode, string errorMessage)
        {
            return new PeVolitilityResult
            {
                Success = false,
                StatusCode = statusCode,
                ErrorMessage = errorMessage
            };
        }
    }
}
