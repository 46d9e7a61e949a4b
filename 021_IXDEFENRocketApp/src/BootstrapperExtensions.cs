/*
 * Adds a retained BackgroundWindow that shuts down the WPF application when the window receives
 * WM_CLOSE; the window is started and later disposed along with the other retained services.
 */
namespace IXDEFEN.RocketApp
{
    public static class BootstrapperExtensions
    {
        public static Bootstrapper ExitOnCloseMessage(this Bootstrapper bootstrapper)
        {
            bootstrapper.ConfigureAndRetainServices(services =>
            {
                BackgroundWindow backgroundWindow = new BackgroundWindow();
                backgroundWindow.OnMessage_WM_CLOSE += (sender, e) =>
                {
                    bootstrapper.Application.Shutdown();
                };
                services.Add(backgroundWindow);
            });

            return bootstrapper;
        }
    }
}
