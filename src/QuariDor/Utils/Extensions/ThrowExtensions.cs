/*
 * Throws ArgumentNullException when the value is null, otherwise returns it so calls can chain.
 */
using System;

namespace QuariDor.Utils.Extensions
{
	public static class ThrowExtensions
	{
		public static T IfNullThrowArgumentNullException<T>(this T obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException(nameof(obj));
			}

			return obj;
		}
	}
}
