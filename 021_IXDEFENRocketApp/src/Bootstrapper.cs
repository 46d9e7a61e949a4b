/*
 * Drives application startup. Starting handlers may cancel it; otherwise a Caliburn.Micro
 * bootstrapper is built, and building it calls back into the container and MVVM-assembly
 * configuration stored here. The retained services are then created by their callbacks and started
 * one by one, and Started is raised. The Configure methods only store callbacks, so they must be
 * called before StartAsync. Every IDisposable the container activates is pushed on a stack. On
 * exit, retained services are disposed first, then activated objects in reverse order, then
 * factory-made singletons; a set keeps any object from being disposed twice.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

using Caliburn.Micro;
using IXDEFEN.Core;

namespace IXDEFEN.RocketApp
{
    public class Bootstrapper
    {
        private readonly Application _application;
        private readonly StartupEventArgs _startupEventArgs;

        private readonly Container _container = new Container();
        private readonly RetainedServiceCollection _retainedServices = new RetainedServiceCollection();

        private CaliburnBootstrapper _caliburnBootstrapper;

        /// <summary>
        /// A stack, so that on exit the objects activated later are disposed before those activated
        /// earlier.
        /// </summary>
        private readonly ConcurrentStack<IDisposable> _disposables = new ConcurrentStack<IDisposable>();

        public Bootstrapper(Application application, StartupEventArgs startupEventArgs)
        {
            _application = application;
            _startupEventArgs = startupEventArgs;

            _container.Activated += Container_Activated;

            application.Exit += Application_Exit;
        }

        private void Container_Activated(object obj)
        {
            // Runs for each object the container activates; if an object is pushed more than once,
            // the alreadyDisposed set in Application_Exit disposes it only once.
            if (obj is IDisposable disposable)
                _disposables.Push(disposable);
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // The snapshot is taken first because RetainedServiceCollection.Dispose empties its
            // queue while it disposes.
            HashSet<IDisposable> alreadyDisposed = new HashSet<IDisposable>(_retainedServices.OfType<IDisposable>());

            _retainedServices.Dispose();

            while (_disposables.TryPop(out IDisposable disposable))
            {
                if (!alreadyDisposed.Contains(disposable))
                {
                    disposable.Dispose();
                    alreadyDisposed.Add(disposable);
                }
            }

            // This is a bit a brutal approach, but in case some disposable are instantiated
            // from factories, the above might not dispose all services
            List<IDisposable> allInstantiated = _container.InstantiatedFromFactories
                .OfType<IDisposable>()
                .ToList();
            
            foreach (IDisposable disposable in allInstantiated)
            {
                if (!alreadyDisposed.Contains(disposable))
                {
                    disposable.Dispose();
                    alreadyDisposed.Add(disposable);
                }
            }
        }

        public Application Application => _application;

        public IEnumerable<string> Args => _startupEventArgs.Args;

        /// <summary>
        /// A handler that sets Cancel makes StartAsync return false before any Caliburn or service
        /// setup happens.
        /// </summary>
        public event EventHandler<CancelEventArgs> Starting;
        public event EventHandler<EventArgs> Started;

        public async Task<bool> StartAsync()
        {
            CancelEventArgs e = new CancelEventArgs();
            Starting?.Invoke(this, e);

            if (e.Cancel)
                return false;

            // Constructing this runs Caliburn's initialisation, which fills the container and
            // applies the MVVM assembly callback, so retained services can be resolved afterwards.
            _caliburnBootstrapper = new CaliburnBootstrapper(this);

            // Retained services are started before Started is raised and before any root view is
            // shown.
            await StartRetainedServicesAsync();

            Started?.Invoke(this, EventArgs.Empty);

            return true;
        }

        public async Task<bool> StartWithRootViewAsync<TViewModel>()
        {
            if (await StartAsync())
            {
                await ShowRootViewAsync<TViewModel>();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs StartAsync to have completed successfully first, because _caliburnBootstrapper is
        /// assigned only there.
        /// </summary>
        public Task ShowRootViewAsync<TViewModel>()
            => _caliburnBootstrapper.ShowRootViewAsync<TViewModel>();

        private async Task StartRetainedServicesAsync()
        {
            try
            {
                // Runs after the container is configured, so Add<TService> on the collection can
                // resolve through IoC.
                ConfigureAndRetainServicesCallback?.Invoke(_retainedServices);

                foreach (object service in _retainedServices)
                {
                    // Only the first matching interface in this order is used. For example, a
                    // service implementing both IAsyncStartable and IStartable gets only
                    // StartAsync. Services are awaited one at a time, in the order they were
                    // added.
                    if (service is IAsyncStartable asyncStartable)
                        await asyncStartable.StartAsync();
                    else if (service is IAsyncInitializable asyncInitializable)
                        await asyncInitializable.InitializeAsync();
                    else if (service is IStartable startable)
                        startable.Start();
                    else if (service is IInitializable initializable)
                        initializable.Initialize();
                }
            }
            catch
            {
                throw;
            }
        }
        //-------------------------------------------------------------------
        // Application services configuration
        //-------------------------------------------------------------------

        internal Container Container => _container;

        /// <summary>
        /// A single callback: a later ConfigureMvvmAssemblies call replaces the earlier one instead
        /// of adding to it.
        /// </summary>
        internal Action<IMvvmAssemblyCollection> ConfigureMvvmAssembliesCallback { get; private set; }

        public Bootstrapper ConfigureMvvmAssemblies(Action<IMvvmAssemblyCollection> callback)
        {
            ConfigureMvvmAssembliesCallback = callback;
            return this;
        }

        internal Action<IContainer> ConfigureContainerCallback { get; private set; }

        public Bootstrapper ConfigureContainer(Action<IContainer> callback)
        {
            // += lets several extensions each add a callback; the callbacks run in the order they
            // were registered.
            ConfigureContainerCallback += callback;
            return this;
        }

        /// <summary>
        /// Called from CaliburnBootstrapper.Configure. Well-known and attributed types are
        /// registered before the user callbacks run.
        /// </summary>
        internal void ConfigureContainer(IEnumerable<Assembly> attributedAssemblies)
        {
            _container.Configure(attributedAssemblies);

            ConfigureContainerCallback?.Invoke(_container);
        }

        internal Action<IRetainedServiceCollection> ConfigureAndRetainServicesCallback { get; private set; }

        /// <summary>
        /// Each callback receives the retained collection at startup; whatever it adds is started
        /// by StartRetainedServicesAsync and disposed on exit.
        /// </summary>
        public Bootstrapper ConfigureAndRetainServices(Action<IRetainedServiceCollection> callback)
        {
            ConfigureAndRetainServicesCallback += callback;
            return this;
        }
    }
}
