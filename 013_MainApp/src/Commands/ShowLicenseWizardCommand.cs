/*
 * Asks the shared LicenseService to open the license wizard and discards any exception raised
 * while resolving the service or starting the request.
 */
using System;

using IXDEFEN.RocketApp;
using IXDEFEN.RocketApp.Commands;

namespace MainApp.Commands
{
    [Singleton]
    class ShowLicenseWizardCommand : DelegateCommand
    {
        public ShowLicenseWizardCommand()
            : base(Execute)
        {
        }

        static void Execute()
        {
            // Only exceptions thrown before ShowLicenseWizard returns are caught here, because the
            // wizard itself opens later in a continuation.
            try
            {
                var service = Caliburn.Micro.IoC.Get<MainApp.Library.LicenseService>();
                service.ShowLicenseWizard();
            }
            catch(Exception)
            {
            }
        }
    }
}
