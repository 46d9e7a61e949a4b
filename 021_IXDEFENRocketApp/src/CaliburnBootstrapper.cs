/*
 * Adapts Caliburn.Micro's bootstrapper to Bootstrapper. With useApplication false it does not hook
 * into the WPF Application object, and all service lookups go to the shared Container. Initialize
 * makes Caliburn call Configure, which passes the selected assemblies to
 * Bootstrapper.ConfigureContainer. SelectAssemblies builds the assembly set once and returns the
 * cached set after that. The view locator is wrapped so that a view model without its own view
 * uses the view of its nearest base class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;

namespace IXDEFEN.RocketApp
{
    internal class CaliburnBootstrapper : BootstrapperBase
    {
        private readonly Bootstrapper _bootstrapper;

        private MvvmAssemblyCollection _assembliesCollection;

        public CaliburnBootstrapper(Bootstrapper bootstrapper)
            : base(useApplication: false)
        {
            _bootstrapper = bootstrapper;

            Initialize();

            EnableBindingViewsToBaseClass();
        }

        private void EnableBindingViewsToBaseClass()
        {
            // The default locator is captured before it is replaced, so the wrapper calls
            // Caliburn's lookup and not itself.
            Func<System.Type, DependencyObject, object, System.Type> defaultLocator
                = ViewLocator.LocateTypeForModelType;

            ViewLocator.LocateTypeForModelType = (modelType, displayLocation, context) =>
            {
                System.Type viewType = defaultLocator(modelType, displayLocation, context);

                // Example: if OrderViewModel derives from BaseViewModel and has no view,
                // BaseViewModel is tried next, then object; if none of them has a view, null is
                // returned.
                while (viewType == null &&
                       modelType != typeof(object))
                {
                    modelType = modelType.BaseType;
                    viewType = defaultLocator(modelType, displayLocation, context);
                }

                return viewType;
            };
        }

        protected override void Configure()
        {
            _bootstrapper.ConfigureContainer(SelectAssemblies());
        }

        protected override object GetInstance(System.Type service, string key)
            => _bootstrapper.Container.GetInstance(service, key);

        protected override IEnumerable<object> GetAllInstances(System.Type service)
            => _bootstrapper.Container.GetAllInstances(service);

        protected override void BuildUp(object instance)
            => _bootstrapper.Container.BuildUp(instance);

        internal async Task ShowRootViewAsync<TViewModel>()
        {
            await DisplayRootViewForAsync<TViewModel>();
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // The collection starts with the application's own assembly, and the MVVM callback
            // then adds more; the result is cached for later calls.
            if (_assembliesCollection is null)
            {
                _assembliesCollection = new MvvmAssemblyCollection
                {
                    _bootstrapper.Application.GetType().Assembly
                };

                _bootstrapper.ConfigureMvvmAssembliesCallback?.Invoke(_assembliesCollection);
            }

            return _assembliesCollection;
        }
    }
}
