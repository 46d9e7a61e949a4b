/*
 * Publishes WindowEnteredForeground each time the given window is activated. Attach wires the
 * handler, and the window's Activated event keeps the instance alive.
 */
using System.Windows;

using Caliburn.Micro;

using MainApp.Messages;

namespace MainApp.Library
{
    class WindowNotifications
    {
        WindowNotifications(Window window)
        {
            window.Activated += (sender, e) =>
            {
                // The aggregator is resolved again on each activation, and the message is
                // published on the thread raising the event.
                var ea = IoC.Get<IEventAggregator>();
                ea.PublishOnCurrentThreadAsync(new WindowEnteredForeground(window));
            };
        }

        public static void Attach(Window window)
        {
            new WindowNotifications(window);
        }
    }
}
