using System.Runtime.InteropServices;

namespace QuariDor.Utils
{
	/// <summary>
	/// Lifetime helpers for COM objects (RCWs) and friends.
	/// </summary>
	public static class Com
	{
		/// <summary>
		/// If <paramref name="com"/> is a COM object, calls <see cref="Marshal.FinalReleaseComObject"/> and sets to null.
		/// Always nulls out the reference even on failure (defensive).
		/// </summary>
		public static void FinalRelease<T>(ref T com) where T : class
		{
			// The null check runs before the try, so a null reference returns without entering the
			// finally.
			if (com == null) return;

			try
			{
				if (Marshal.IsComObject(com))
					Marshal.FinalReleaseComObject(com);
			}
			catch
			{
				// Swallow: teardown should be exception-safe.
			}
			finally
			{
				// Because the argument is passed by ref, the caller's variable is cleared even
				// when the release throws.
				com = null;
			}
		}
	}
}
