namespace IXDEFEN.Core
{
	public interface IInitializable
	{
		/// <summary>
		/// Synchronous counterpart of IAsyncInitializable.InitializeAsync.
		/// </summary>
		void Initialize();
	}
}
