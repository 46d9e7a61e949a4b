/*
 * Event data that carries a single exception, set in the constructor and readable afterwards.
 */
using System;

namespace IXDEFEN.Licenses.UI.Library
{
	public class FlowExceptionEventArgs : EventArgs
	{
		public FlowExceptionEventArgs( Exception exception )
		{
			Exception = exception;
		}

		public Exception Exception { get; }
	}
}
