using System;
using System.Diagnostics;
using System.Threading;

using IXDEFEN.RocketApp.Native;

namespace IXDEFEN.RocketApp
{
    /// <summary>
    /// Selects the mutex namespace: one instance per machine or one per logged-on session.
    /// </summary>
    public enum SingletonAppScope { System, CurrentUser }

    public static class SingletonAppBootstrapperExtensions
    {
        public static Bootstrapper CongigureSingletonApp(this Bootstrapper bootstrapper, SingletonAppScope scope)
        {
            Mutex singleInstanceMutex = null;
            bootstrapper.Starting += (sender, e) =>
            {
                // Lower-cased so the mutex name does not depend on assembly name casing.
                var applicationId = bootstrapper.Application.GetType().Assembly.GetName().Name.ToLower();

                string name =
                    (scope == SingletonAppScope.CurrentUser ? @"Local\" : @"Global\") +
                    @"com.ixdefen.appservice.singleton." +
                    applicationId;

                // The mutex is created with initial ownership and then waited on; WaitOne(0)
                // returns false when another process holds it, and throws AbandonedMutexException
                // if its holder ended without releasing it.
                singleInstanceMutex = new Mutex(true, name);
                if (!singleInstanceMutex.WaitOne(0))
                {
                    e.Cancel = true;

                    // The user might have launched a second instance by clicking a shortcut
                    // instead of alt-tabbing into the currently still open first instance.
                    // The process we're currently running isn't the one that has the UI,
                    // so let's find it and bring its main window (if we can) to the top.
                    RestoreFirstInstanceWindow();

                    // Shutdown is still required after cancelling, because cancelling only stops
                    // the bootstrapper, not the WPF application.
                    bootstrapper.Application.Shutdown();
                }
            };

            bootstrapper.Application.Exit += (sender, e) =>
            {
                // Disposing the handle at exit ends this process's hold on the name so a later
                // launch can start.
                singleInstanceMutex?.Dispose();
            };

            return bootstrapper;
        }

        private static void RestoreFirstInstanceWindow()
        {
            Process current = Process.GetCurrentProcess();
            // Matches by process name only, so any other process with the same executable name may
            // be brought forward.
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                // Ignore the current process
                if (process.Id != current.Id)
                {
                    // A process without a main window has handle zero, and these calls then have
                    // no window to act on.
                    NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                    NativeMethods.ShowWindow(process.MainWindowHandle, SW.RESTORE);

                    // If you have more than one instance running ignore the others!
                    break;
                }
            }
        }
    }
}
