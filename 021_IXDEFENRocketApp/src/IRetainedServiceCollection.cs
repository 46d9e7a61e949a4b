/*
 * Receives services that are started at startup and disposed on application exit.
 */
namespace IXDEFEN.RocketApp
{
    public interface IRetainedServiceCollection
    {
        IRetainedServiceCollection Add<TService>();
        IRetainedServiceCollection Add(object service);
    }
}
