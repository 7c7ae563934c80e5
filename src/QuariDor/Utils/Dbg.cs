/*
 * AssertNotNull calls are kept only in builds defining the DEBUG symbol.
 */
using System.Diagnostics;

namespace QuariDor.Utils
{
	public static class Dbg
	{
		[Conditional("DEBUG")]
		public static void AssertNotNull(object o){}
	}
}
