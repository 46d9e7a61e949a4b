/*
 * Keeps assemblies in a HashSet, so adding one twice has no effect and enumeration order is not
 * defined. This set is what CaliburnBootstrapper returns from SelectAssemblies, for both view
 * lookup and attribute registration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace IXDEFEN.RocketApp
{
    internal class MvvmAssemblyCollection : IMvvmAssemblyCollection, IEnumerable<Assembly>
    {
        private readonly HashSet<Assembly> _assemblies = new HashSet<Assembly>();

        public IMvvmAssemblyCollection Add(Assembly assembly)
        {
            _assemblies.Add(assembly);
            return this;
        }

        public IEnumerator<Assembly> GetEnumerator()
        {
            return _assemblies.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
