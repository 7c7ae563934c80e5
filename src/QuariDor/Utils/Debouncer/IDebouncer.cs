/*
 * Contract for scheduling an action to run after a delay.
 */
using System;

namespace QuariDor.Utils.Debouncer
{
	public interface IDebouncer
	{
		void Debounce(TimeSpan delay, Action action);
	}
}
