using System.Windows.Media;

namespace QuariDor.Utils
{
	public static class ColorUtils
	{
		/// <summary>
		/// Converts an ARGB (uint) color to an OLE integer (BGR format).
		/// </summary>
		public static int ArgbUintToOleInt(uint argb)
		{
			// The alpha byte is dropped by the OLE conversion, so 0x80FF0000 and 0xFFFF0000 both
			// give 0x0000FF, red in the low byte.
			return System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb((int)argb));
		}

		public static SolidColorBrush BrushFromRgbHex(uint rgb)
		{
			// The top byte is ignored; 0xFF336699 gives R=0x33, G=0x66, B=0x99 and an opaque
			// brush.
			byte r = (byte)((rgb >> 16) & 0xFF);
			byte g = (byte)((rgb >> 8) & 0xFF);
			byte b = (byte)(rgb & 0xFF);

			return new SolidColorBrush(Color.FromRgb(r, g, b));
		}

		/// <summary>
		/// Encodes a WPF Color to ARGB (uint)
		/// </summary>
		public static uint ToArgb(Color c)
		{
			// The result has the same byte layout that ArgbUintToOleInt reads, e.g. opaque red
			// gives 0xFFFF0000.
			return ((uint)c.A << 24) | ((uint)c.R << 16) | ((uint)c.G << 8) | c.B;
		}

		/// <summary>
		/// encodes a WPF Color to ARGB (uint)
		/// </summary>
		public static uint ToArgb(SolidColorBrush brush)
		{
			return ToArgb(brush.Color);
		}
		/// <summary>
		/// Same byte layout as BrushFromRgbHex; any alpha byte in the input is discarded and the
		/// colour is opaque.
		/// </summary>
		public static System.Windows.Media.Color FromRgbUint(uint rgb)
		{
			byte r = (byte)((rgb >> 16) & 0xFF);
			byte g = (byte)((rgb >> 8) & 0xFF);
			byte b = (byte)(rgb & 0xFF);
			return System.Windows.Media.Color.FromRgb(r, g, b);
		}
	}
}
