/*
 * Rebuilds exceptions from error records. A handler-not-found record keeps its message, and any
 * other record is rebuilt from its code as an HRESULT.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace IXDEFEN.Jobs.Core
{
	public static class ErrorExtensions
	{
		public static Exception ToException(this IEnumerable<Error> errors)
		{
			var exceptions = errors
				.Select(error =>
				{
					if (error.Type == typeof(HandlerNotFoundException).FullName)
						return new HandlerNotFoundException(error.Message);
					return System.Runtime.InteropServices.Marshal.GetExceptionForHR(error.Code);
				})
				.ToArray();
			// Zero or several errors are wrapped in an AggregateException.
			return exceptions.Length == 1 ? exceptions.First() : new AggregateException(exceptions);
		}
	}
}
