/*
 * Holds static ICommand instances for the UI to bind to, each created once when the class is first
 * used. Most pair an action with a telemetry event. The sibling-tool commands resolve their
 * executables next to this assembly.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

using Caliburn.Micro;

using MainApp.Commands.App;
using MainApp.Library;

using IXDEFEN.RocketApp.Commands;
using IXDEFEN.Telemetry.Client;

namespace MainApp.Commands
{
    public static class AppCommands
    {
        public static readonly ICommand CheckForUpdates = new DelegateCommand(() =>
        {
            // This relative file name is resolved against the process working directory, unlike
            // the sibling-tool commands. Telemetry is sent only if Process.Start returns without
            // throwing.
            Process.Start("IXDEFEN Product Updates.exe");
            IoC.Get<ITelemetryService>().SendEventAsync("Start app: Updates");
        });
        
        public static readonly ICommand ShowAbout = new ShowAboutCommand();
        public static readonly ICommand ShowOptions = new StartSiblingProcessCommand("MDOptions.exe", "Options");
        public static readonly ICommand NewMacVolume = new StartSiblingProcessCommand("MDDiskManager.exe", "Disk Manager");
        public static readonly ICommand ShowDiskRepair = new StartSiblingProcessCommand("MDDiskRepair.exe", "Disk Repair");

        public static readonly ICommand OpenPath = new UrlCommand(() =>
        {
            IoC.Get<ITelemetryService>().SendEventAsync("Open in Explorer");
        });

        public static readonly ICommand SendFeedback = new UrlCommand("https://go.vendor.example/product/feedback");

        /// <summary>
        /// This is resolved from the IoC container during type initialization, so the container
        /// must be configured before AppCommands is first touched.
        /// </summary>
        public static readonly ICommand ShowLicenseWizard = IoC.Get<ShowLicenseWizardCommand>();

        /// <summary>
        /// Application.Current must be non-null when this runs, which holds inside a running WPF
        /// application.
        /// </summary>
        public static readonly ICommand ExitApp = new DelegateCommand(() => Application.Current.Shutdown());
    }
}
