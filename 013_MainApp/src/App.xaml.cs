using System.Windows;

using ApfsPasswordLibrary;

using Caliburn.Micro;

using MacDrive;

using MainApp.Library;
using MainApp.ViewModels;

using IntroWindow.ViewModels;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Licenses.UI;
using IXDEFEN.RocketApp;
using IXDEFEN.Telemetry.Client;
using IXDEFEN.Wizards.ViewModels;
using TelemetryLibrary;

namespace MainApp
{
    /// <summary>
    /// Builds the bootstrapper: one instance per user, crash reporting, a culture given on the
    /// command line, repair of corrupt user settings; registers what the container cannot build by
    /// itself, starts the long-lived services and shows the main window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The App Center app secret is not part of the sources.
        /// </summary>
        const string CrashReportingAppSecret = "";

        async void Application_Startup(object sender, StartupEventArgs e)
        {
            await new Bootstrapper(this, e)
                .CongigureSingletonApp(SingletonAppScope.CurrentUser)
                .CongigureCrashReporting(CrashReportingAppSecret)
                .ConfigureCultureOverrideFromCommandLine()
                .ConfigureCorruptUserSettingsRepair(MainApp.Properties.Settings.Default)
                .ConfigureMvvmAssemblies(assemblies => assemblies
                    .Add(typeof(ApfsPasswordService).Assembly)
                    .Add(typeof(LicenseWizard).Assembly)
                    .Add(typeof(WizardWindowViewModel).Assembly)
                    .Add(typeof(IntroWindowViewModel).Assembly))
                .ConfigureContainer(container => container
                    .AddSingleton<IDeviceProvider, LocalDeviceProvider>()
                    .AddSingleton<IStorageProvider, StorageProvider>()
                    .AddSingleton<ITelemetryService>(() => new TelemetryService(JobsClientFactory.CreateJobsClient(), IoC.Get<LicenseService>().License))
                    .AddSingleton<ApfsPasswordService>())
                .ConfigureAndRetainServices(services => services
                    .Add<LicenseService>()
                    .Add<IDeviceProvider>()
                    .Add<VolumeInfosService>()
                    .Add<ProductService>()
                    .Add<ApfsPasswordService>())
                .StartWithRootViewAsync<MainWindowViewModel>();
        }
    }
}
