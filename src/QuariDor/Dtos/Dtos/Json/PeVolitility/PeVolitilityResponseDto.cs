/*
 * Raw success payload of the P/E volatility service, bound by Newtonsoft.Json from snake_case and
 * camelCase keys. Every value, numeric ones included, arrives as a string; PeVolitilityDtoMapper
 * later turns them into nullable doubles, ints and a date, so a blank or malformed value becomes
 * null instead of failing deserialization.
 */
using Newtonsoft.Json;

namespace QuariDor.Dtos.Dtos.Json.PeVolitility
{
    public sealed class PeVolitilityResponseDto
    {
        [JsonProperty("stockSymbol")]
        public string StockSymbol { get; set; }

        [JsonProperty("minPe_52_week")]
        public string MinPe52Week { get; set; }

        [JsonProperty("maxPe_52_week")]
        public string MaxPe52Week { get; set; }

        [JsonProperty("current_pe")]
        public string CurrentPe { get; set; }

        [JsonProperty("current_position_percent")]
        public string CurrentPositionPercent { get; set; }

        /// <summary>
        /// The mapper copies this text unchanged rather than parsing it.
        /// </summary>
        [JsonProperty("current_position_ascii")]
        public string CurrentPositionAscii { get; set; }

        [JsonProperty("pe_52w_percentile")]
        public string Pe52WeekPercentile { get; set; }

        [JsonProperty("current_pe_band_low")]
        public string CurrentPeBandLow { get; set; }

        [JsonProperty("current_pe_band_high")]
        public string CurrentPeBandHigh { get; set; }

        /// <summary>
        /// Parsed by the mapper with NumberStyles.Integer, so a value such as "12.0" maps to null.
        /// </summary>
        [JsonProperty("days_in_current_pe_band")]
        public string DaysInCurrentPeBand { get; set; }

        [JsonProperty("days_in_current_pe_band_percent")]
        public string DaysInCurrentPeBandPercent { get; set; }

        [JsonProperty("most_common_pe_band_low")]
        public string MostCommonPeBandLow { get; set; }

        [JsonProperty("most_common_pe_band_high")]
        public string MostCommonPeBandHigh { get; set; }

        [JsonProperty("most_common_pe_band_days")]
        public string MostCommonPeBandDays { get; set; }

        [JsonProperty("most_common_pe_band_percent")]
        public string MostCommonPeBandPercent { get; set; }

        [JsonProperty("current_band_vs_common_band")]
        public string CurrentBandVsCommonBand { get; set; }

        [JsonProperty("pe_behavior_signal")]
        public string PeBehaviorSignal { get; set; }

        [JsonProperty("pe_behavior_interpretation")]
        public string PeBehaviorInterpretation { get; set; }

        /// <summary>
        /// The mapper accepts only the exact yyyy-MM-dd layout here; any other layout becomes null.
        /// </summary>
        [JsonProperty("date_run")]
        public string DateRun { get; set; }

        [JsonProperty("dates_analyzed")]
        public string DatesAnalyzed { get; set; }
    }
}
