using System.Threading.Tasks;

namespace IXDEFEN.Core
{
	public interface IAsyncStartable
	{
		/// <summary>
		/// The returned task completes once starting has finished.
		/// </summary>
		Task StartAsync();
	}
}
