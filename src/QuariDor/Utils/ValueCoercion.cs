using System;
using System.Globalization;

namespace QuariDor.Utils
{
	public static class ValueCoercion
	{
		public static double? ToNullableDouble(object raw)
		{
			if (raw == null) return null;
			if (raw is DBNull) return null;

			// Numeric fast paths
			if (raw is double d) return IsFinite(d) ? d : (double?)null;
			// A float widens to double without loss, so it is returned as is once it is known to
			// be finite.
			if (raw is float f) return IsFinite(f) ? f : (double?)null;
			if (raw is int i) return i;
			if (raw is long l) return l;
			if (raw is short s) return s;
			if (raw is byte b) return b;
			// This cast cannot overflow, because every decimal fits within the double range.
			if (raw is decimal dec) return (double)dec;

			// String / other: normalize then TryParse (culture-agnostic).
			var text = raw as string ?? raw.ToString();
			if (string.IsNullOrWhiteSpace(text)) return null;
			text = text.Trim();

			// Common sentinel some databases return as text (rare, but cheap to guard).
			if (text.Equals("NaN", StringComparison.OrdinalIgnoreCase)) return null;

			// Try Invariant without group separators first (stable for storage), then Current, then
			// Invariant with them. Under a comma-decimal current culture "1,5" fails the first parse
			// and the second yields 1.5.
			if (TryParseDouble(text, CultureInfo.InvariantCulture, false, out var v)) return v;
			if (TryParseDouble(text, CultureInfo.CurrentCulture, true, out v)) return v;
			if (TryParseDouble(text, CultureInfo.InvariantCulture, true, out v)) return v;

			return null;
		}

		private static bool TryParseDouble(string s, CultureInfo culture, bool allowThousands, out double value)
		{
			var styles =
				NumberStyles.AllowLeadingWhite |
				NumberStyles.AllowTrailingWhite |
				NumberStyles.AllowLeadingSign |
				NumberStyles.AllowDecimalPoint |
				(allowThousands ? NumberStyles.AllowThousands : NumberStyles.None) |
				NumberStyles.AllowExponent;

			// Text such as "1e400" parses to infinity and is rejected here even though TryParse
			// succeeds.
			if (double.TryParse(s, styles, culture, out value))
				return IsFinite(value);

			value = 0;
			return false;
		}

		private static bool IsFinite(double x) => !double.IsNaN(x) && !double.IsInfinity(x);
		private static bool IsFinite(float x) => !float.IsNaN(x) && !float.IsInfinity(x);
	}
}
