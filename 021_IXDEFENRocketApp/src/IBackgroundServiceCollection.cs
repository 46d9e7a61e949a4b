/*
 * Fluent registration of background services, by instance or by type to resolve.
 */
namespace IXDEFEN.RocketApp
{
    public interface IBackgroundServiceCollection
    {
        IBackgroundServiceCollection Add<TService>();

        IBackgroundServiceCollection Add(object backgroundService);
    }
}
