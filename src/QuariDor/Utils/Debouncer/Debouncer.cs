/*
 * Collapses a burst of calls into a single run of the last supplied action, once the delay has
 * passed since the latest call. Debounce stores the action and starts or restarts a one-shot
 * thread-pool timer. Fire takes and clears the action under the shared lock, then runs it outside
 * the lock. Dispose stops the timer, and later Debounce calls throw.
 */
using System;
using System.Threading;

namespace QuariDor.Utils.Debouncer
{
	public sealed class Debouncer : IDebouncer, IDisposable
	{
		private readonly object _gate = new object();
		private Timer _timer;
		private Action _pending;
		private bool _disposed;

		public void Debounce(TimeSpan delay, Action action)
		{
			if (action == null) throw new ArgumentNullException(nameof(action));

			lock (_gate)
			{
				ThrowIfDisposed();

				_pending = action;

				// One-shot timer: fires once after delay.
				if (_timer == null)
				{
					_timer = new Timer(_ => Fire(), null, delay, Timeout.InfiniteTimeSpan);
				}
				else
				{
					// Restarting the countdown means an action replaced by a newer call never
					// runs.
					_timer.Change(delay, Timeout.InfiniteTimeSpan);
				}
			}
		}
		private void Fire()
		{
			Action actionToRun = null;

			lock (_gate)
			{
				if (_disposed) return;

				actionToRun = _pending;
				// Clearing it means a firing with nothing pending does nothing.
				_pending = null;
			}

			// Run outside lock so the action can touch UI etc without deadlocking.
			try
			{
				actionToRun?.Invoke();
			}
			catch
			{
				// Swallow. Debounced UI tasks should fail gracefully.
			}
		}
		#region Disposable

		public void Dispose()
		{
			lock (_gate)
			{
				if (_disposed) return;
				_disposed = true;

				_timer?.Dispose();
				_timer = null;
				_pending = null;
			}
		}
		private void ThrowIfDisposed()
		{
			if (_disposed) throw new ObjectDisposedException(nameof(Debouncer));
		}
		#endregion
	}
}
