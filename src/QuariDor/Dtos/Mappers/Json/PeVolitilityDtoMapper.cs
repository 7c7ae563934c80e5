/*
 * Converts the P/E volatility service envelope into a domain PeVolitilityResult. The public
 * MapToDomain checks, in order, for a missing envelope, an unsuccessful call and absent data, each
 * giving a failed result with a message; only then is the string payload parsed field by field
 * into the domain PeVolitility, where blank or unparseable text becomes null instead of throwing.
 */
using System;
using System.Globalization;
using QuariDor.Domain.PeVolitility;
using QuariDor.Dtos.Dtos.Json.PeVolitility;

namespace QuariDor.Dtos.Mappers.Json
{
    public sealed class PeVolitilityDtoMapper
    {
        public PeVolitilityResult MapToDomain(PeVolitilityResultDto dto)
        {
            if (dto == null)
            {
                // With no envelope there is no status to report, so 0 stands in as the status
                // code.
                return PeVolitilityResult.Failed(
                    statusCode: 0,
                    errorMessage: "P/E volatility service returned an empty response.");
            }

            if (!dto.Success)
            {
                return PeVolitilityResult.Failed(
                    statusCode: dto.StatusCode,
                    errorMessage: dto.Error?.Description ?? dto.ErrorMessage);
            }

            if (dto.Data == null)
            {
                // A success flag without data is still reported as a failure, keeping the
                // service's status code.
                return PeVolitilityResult.Failed(
                    statusCode: dto.StatusCode,
                    errorMessage: "P/E volatility service returned no data.");
            }

            return PeVolitilityResult.Succeeded(
                statusCode: dto.StatusCode,
                data: MapToDomain(dto.Data));
        }

        /// <summary>
        /// Text fields are copied as they are, while numeric and date fields go through the parse
        /// helpers, so each can be null independently of the others.
        /// </summary>
        private static QuariDor.Domain.PeVolitility.PeVolitility MapToDomain(
            PeVolitilityResponseDto dto)
        {
            return new QuariDor.Domain.PeVolitility.PeVolitility
            {
                StockSymbol = dto.StockSymbol,
                MinPe52Week = ParseDouble(dto.MinPe52Week),
                MaxPe52Week = ParseDouble(dto.MaxPe52Week),
                CurrentPe = ParseDouble(dto.CurrentPe),
                CurrentPositionPercent = ParseDouble(dto.CurrentPositionPercent),
                CurrentPositionAscii = dto.CurrentPositionAscii,
                Pe52WeekPercentile = ParseDouble(dto.Pe52WeekPercentile),
                CurrentPeBandLow = ParseDouble(dto.CurrentPeBandLow),
                CurrentPeBandHigh = ParseDouble(dto.CurrentPeBandHigh),
                DaysInCurrentPeBand = ParseInt(dto.DaysInCurrentPeBand),
                DaysInCurrentPeBandPercent = ParseDouble(dto.DaysInCurrentPeBandPercent),
                MostCommonPeBandLow = ParseDouble(dto.MostCommonPeBandLow),
                MostCommonPeBandHigh = ParseDouble(dto.MostCommonPeBandHigh),
                MostCommonPeBandDays = ParseInt(dto.MostCommonPeBandDays),
                MostCommonPeBandPercent = ParseDouble(dto.MostCommonPeBandPercent),
                CurrentBandVsCommonBand = dto.CurrentBandVsCommonBand,
                PeBehaviorSignal = dto.PeBehaviorSignal,
                PeBehaviorInterpretation = dto.PeBehaviorInterpretation,
                DateRun = ParseDate(dto.DateRun),
                DatesAnalyzed = ParseInt(dto.DatesAnalyzed)
            };
        }

        private static double? ParseDouble(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // NumberStyles.Float with invariant culture accepts "12.5", "-3" and "1e3" but not
            // "1,234.5", since thousands separators are not allowed; that case returns null.
            return double.TryParse(
                value,
                NumberStyles.Float,
                CultureInfo.InvariantCulture,
                out var parsed)
                ? parsed
                : (double?)null;
        }

        private static int? ParseInt(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // Only an optional sign and surrounding whitespace are allowed, so "42" parses but
            // "42.0" or "1,000" give null.
            return int.TryParse(
                value,
                NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out var parsed)
                ? parsed
                : (int?)null;
        }

        private static DateTime? ParseDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // Exact format with invariant culture: a value with a single-digit month or day, or
            // with a time part, does not match and gives null.
            return DateTime.TryParseExact(
                value,
                "yyyy-MM-dd",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var parsed)
                ? parsed.Date
                : (DateTime?)null;
        }
    }
}
