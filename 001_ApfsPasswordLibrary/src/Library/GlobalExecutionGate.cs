using System;
using System.Threading;

namespace ApfsPasswordLibrary.Library
{
	/// <summary>
	/// Wraps a named one-slot semaphore shared across all sessions. Only one process holds it at a
	/// time. Unlike a mutex it may be released by another thread than the one that took it.
	/// </summary>
	public class GlobalExecutionGate : IDisposable
	{
		const string namePrefix = @"Global\";

		string name;
		Semaphore mutex;
		bool hasLock;

		public GlobalExecutionGate(string name)
		{
			this.name = namePrefix + name;
		}

		/// <summary>
		/// Once acquired, this returns true without waiting again until the gate is unlocked or
		/// disposed.
		/// </summary>
		public bool LockGate()
		{
			if (hasLock == false)
			{
				try
				{
					if (mutex == null)
					{
						mutex = new Semaphore(1, 1, name);
					}

					// With a zero timeout the call returns at once. Errors leave the gate closed.
					hasLock = mutex.WaitOne(0);
				}
				catch (Exception)
				{
				}
			}

			return hasLock;
		}

		public void UnlockGate()
		{
			if (hasLock)
			{
				try
				{
					mutex.Release();
				}
				finally
				{
					hasLock = false;
				}
			}
		}

		public void Dispose()
		{
			if (mutex != null)
			{
				if (hasLock)
				{
					UnlockGate();
				}
				mutex.Dispose();
				mutex = null;
			}
		}
	}
}
