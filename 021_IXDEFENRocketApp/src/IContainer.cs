/*
 * The registration surface handed to container callbacks; each method returns the container so
 * calls can chain. Factory singletons run their factory once per type, and per-request factories
 * run on every resolution.
 */
using System;

namespace IXDEFEN.RocketApp
{
    public interface IContainer
    {
        IContainer AddSingleton<TImplementation>();

        IContainer AddSingleton<TInterface, TImplementation>()
            where TImplementation : TInterface;

        IContainer AddSingleton<TImplementation>(Func<TImplementation> factory);

        IContainer AddPerRequest<TImplementation>();

        IContainer AddPerRequest<TInterface, TImplementation>()
            where TImplementation : TInterface;

        IContainer AddPerRequest<TImplementation>(Func<TImplementation> factory);
    }
}
