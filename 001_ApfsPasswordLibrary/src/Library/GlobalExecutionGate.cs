using System;
using System.Threading;

namespace ApfsPasswordLibrary.Library
{
	/// <summary>
	/// Wraps a named mutex shared across all sessions. Only one process holds it at a time.
	/// </summary>
	public class GlobalExecutionGate : IDisposable
	{
		const string namePrefix = @"Global\";

		string name;
		Mutex mutex;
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
						mutex = new Mutex(false, name);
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
					mutex.ReleaseMutex();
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
