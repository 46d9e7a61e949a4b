/*
 * Reports whether any registration in a service collection, keyed or not, has the given service
 * type.
 */
using Microsoft.Extensions.DependencyInjection;

namespace IXDEFEN.Jobs.Worker;

public static class IServiceCollectionContainsExtensions
{
    public static bool ContainsService<TInterface>(this IServiceCollection services)
    {
        return services.Any(sd => sd.ServiceType == typeof(TInterface));
    }
}
