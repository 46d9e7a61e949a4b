/*
 * Lets MVVM callbacks add assemblies to scan; Add returns the collection so calls can chain.
 */
using System.Reflection;

namespace IXDEFEN.RocketApp
{
    public interface IMvvmAssemblyCollection
    {
        IMvvmAssemblyCollection Add(Assembly assembly);
    }
}
