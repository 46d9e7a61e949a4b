using System;
using System.Linq;
using IXDEFEN.Telemetry;

namespace IXDEFEN.RocketApp
{
    public static class TestCrashBootstrapperExtensions
    {
        /// <summary>
        /// Registered as a Starting handler, so the throw happens during startup where
        /// unhandled-error handling can catch it.
        /// </summary>
        public static Bootstrapper ConfigureTestCrashFromCommandLine(this Bootstrapper bootstrapper)
        {
            // used for testing.
            // this allows the app to be started with /test:crash in the command line and will throw an exception.
            bootstrapper.Starting += (sender, e) =>
            {
                // compare with all lower case
                if (bootstrapper.Args.Select(arg => arg.ToLower()).Contains("/test:crash"))
                {
                    // The switch match ignores case, so "/TEST:CRASH" also triggers this.
                    throw new TestException();
                }
            };

            return bootstrapper;
        }
    }
}
