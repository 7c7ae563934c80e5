/*
 * Compares two integer lists as unordered collections in which duplicates count, so the same
 * reference or equal sorted contents match.
 */
using System.Collections.Generic;

namespace QuariDor.Utils
{
	public static class ListUtils
	{
		public static bool AreSameSelection(List<int> a, List<int> b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (a == null || b == null) return false;
			if (a.Count != b.Count) return false;

			// Copy before sorting to avoid mutating caller lists
			var a2 = new List<int>(a);
			var b2 = new List<int>(b);

			a2.Sort();
			b2.Sort();

			for (int i = 0; i < a2.Count; i++)
			{
				// For example, {3,1,1} and {1,3,1} both sort to {1,1,3} and match.
				if (a2[i] != b2[i])
					return false;
			}

			return true;
		}
	}
}
