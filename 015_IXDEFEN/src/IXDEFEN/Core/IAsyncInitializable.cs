using System.Threading.Tasks;

namespace IXDEFEN.Core
{
	public interface IAsyncInitializable
	{
		/// <summary>
		/// The returned task completes once initialization has finished.
		/// </summary>
		Task InitializeAsync();
	}
}
