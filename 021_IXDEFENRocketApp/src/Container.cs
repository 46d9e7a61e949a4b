/*
 * Extends Caliburn.Micro's SimpleContainer with the chaining IContainer registration methods and
 * with registration driven by attributes. Configure first registers IWindowManager and
 * IEventAggregator as singletons. It then scans each assembly for concrete non-generic classes
 * marked SingletonAttribute or PerRequestAttribute. Each class is keyed on the attribute's
 * interface type, or on the class itself when none is given. Singletons built by a factory are
 * cached per requested type and exposed through InstantiatedFromFactories, so that Bootstrapper
 * can dispose them on exit.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Caliburn.Micro;

namespace IXDEFEN.RocketApp
{
    internal class Container : SimpleContainer, IContainer
    {
        /// <summary>
        /// Keyed by TInterface, so at most one factory-built instance is cached per type.
        /// </summary>
        readonly ConcurrentDictionary<System.Type, object> _instantiatedFromFactories = new ConcurrentDictionary<System.Type, object>();

        public IContainer AddPerRequest<TImplementation>()
        {
            this.PerRequest<TImplementation>();
            return this;
        }

        public IContainer AddPerRequest<TInterface, TImplementation>()
            where TImplementation : TInterface
        {
            this.RegisterPerRequest(typeof(TInterface), null, typeof(TImplementation));
            return this;
        }

        public IContainer AddPerRequest<TImplementation>(System.Func<TImplementation> factory)
        {
            // No caching here: the factory runs on every resolution, and its results are not
            // recorded in _instantiatedFromFactories.
            this.RegisterHandler(typeof(TImplementation), null, container => factory.Invoke());
            return this;
        }

        public IContainer AddSingleton<TImplementation>()
        {
            this.Singleton<TImplementation>();
            return this;
        }

        public IContainer AddSingleton<TInterface, TImplementation>()
            where TImplementation : TInterface
        {
            this.RegisterSingleton(typeof(TInterface), null, typeof(TImplementation));
            return this;
        }

        public IContainer AddSingleton<TInterface>(System.Func<TInterface> factory)
        {
            this.RegisterHandler(typeof(TInterface), null, container =>
            {
                // The lookup and the factory run under one lock, so two threads resolving at once
                // get the same instance and the factory runs once.
                lock (_instantiatedFromFactories)
                {
                    if (!_instantiatedFromFactories.TryGetValue(typeof(TInterface), out object value))
                    {
                        value = factory.Invoke();
                        _instantiatedFromFactories[typeof(TInterface)] = value;
                    }
                    return value;
                }
            });
            return this;
        }

        /// <summary>
        /// A live view of the cached values; Bootstrapper copies it to a list before disposing.
        /// </summary>
        internal IEnumerable<object> InstantiatedFromFactories => _instantiatedFromFactories.Values;

        public void Configure(IEnumerable<Assembly> attributedAssemblies)
        {
            // Well-known types are registered before the assembly scan, and both happen before the
            // container callbacks run.
            RegisterWellKnownTypes();
            RegisterTypesByAttribute(attributedAssemblies);
        }

        private void RegisterTypesByAttribute(IEnumerable<Assembly> attributedAssemblies)
        {
            foreach (Assembly assembly in attributedAssemblies)
            {
                // Abstract and generic classes are skipped.
                System.Type[] types = (from t in assembly.DefinedTypes
                                       where t.IsClass && !t.IsAbstract && !t.IsGenericType
                                       select t).ToArray();

                foreach (System.Type type in types)
                {
                    // If a class carries both attributes, Singleton takes precedence. Because both
                    // attributes are inherited and found with inheritance, a concrete subclass of
                    // a marked class is registered too.
                    if (type.GetCustomAttribute<SingletonAttribute>() is SingletonAttribute singleton)
                    {
                        // Example: [Singleton(typeof(IFoo))] on Foo registers Foo under IFoo,
                        // while a bare [Singleton] registers Foo under Foo.
                        System.Type interfaceType = singleton.InterfaceType ?? type;
                        this.RegisterSingleton(interfaceType, null, type);
                    }
                    else if (type.GetCustomAttribute<PerRequestAttribute>() is PerRequestAttribute perRequest)
                    {
                        System.Type interfaceType = perRequest.InterfaceType ?? type;
                        this.RegisterPerRequest(interfaceType, null, type);
                    }
                }
            }
        }

        private void RegisterWellKnownTypes()
        {
            // Let us say some part of the app wants to open a couple of windows
            this.Singleton<IWindowManager, WindowManager>();

            // In the case of two completely independent parts of the app pub/sub would be handy
            this.Singleton<IEventAggregator, EventAggregator>();
        }
    }
}
