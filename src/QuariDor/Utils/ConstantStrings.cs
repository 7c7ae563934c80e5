/*
 * Shared constants: an application prefix and trial message fragments with surrounding spaces.
 */
namespace QuariDor.Utils
{
	public static class ConstantStrings
	{
		public const string APP_PREFIX = "TorteNex_";
		public const string STR_TRIAL_EXPIRED = "Trial has expired. ";
		public const string STR_TRIAL_DAYS_LEFT = " days left in trial. ";
	}
}
