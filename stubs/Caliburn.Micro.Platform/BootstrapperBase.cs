// Stands in for Caliburn.Micro's WPF BootstrapperBase and AssemblySource (the Caliburn.Micro package
// is not served): installs the WPF platform provider, collects the view assemblies, hands IoC to the
// overrides and shows the root view model's window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
	public static class AssemblySource
	{
		/// <summary>Assemblies searched for views.</summary>
		public static readonly List<Assembly> Instance = new List<Assembly>();
	}

	public abstract class BootstrapperBase
	{
		bool _isInitialized;

		/// <summary>
		/// Only the form not tied to Application events (useApplication: false) is used here: the
		/// caller starts and stops the application itself.
		/// </summary>
		protected BootstrapperBase(bool useApplication)
		{
		}

		protected void Initialize()
		{
			if (_isInitialized)
				return;
			_isInitialized = true;

			PlatformProvider.Current = new XamlPlatformProvider();
			AssemblySource.Instance.AddRange(SelectAssemblies().Except(AssemblySource.Instance));

			Configure();

			IoC.GetInstance = GetInstance;
			IoC.GetAllInstances = GetAllInstances;
			IoC.BuildUp = BuildUp;
		}

		protected virtual void Configure()
		{
		}

		protected virtual IEnumerable<Assembly> SelectAssemblies() => new[] { GetType().Assembly };

		protected abstract object GetInstance(Type service, string key);

		protected abstract IEnumerable<object> GetAllInstances(Type service);

		protected abstract void BuildUp(object instance);

		protected Task DisplayRootViewForAsync<TViewModel>()
			=> IoC.Get<IWindowManager>().ShowWindowAsync(IoC.GetInstance(typeof(TViewModel), null));
	}
}
