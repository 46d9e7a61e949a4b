/*
 * A base for the dispose pattern: Dispose() runs Dispose(true) and suppresses finalization, and
 * the finalizer runs Dispose(false).
 */
using System;

namespace IXDEFEN.Core
{
	public abstract class Disposable : IDisposable
	{
		~Disposable()
		{
			Dispose(false);
		}
		protected abstract void Dispose(bool disposing);

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
