/*
 * Opens a URL through the shell, taken either from the command parameter or fixed at construction,
 * after running an optional callback first.
 */
using System;
using System.Diagnostics;

namespace IXDEFEN.RocketApp.Commands
{
    public class UrlCommand
        : DelegateCommand<string>
    {
        public UrlCommand(Action beforeExecuteCallback = null)
            : base(url => OpenUrl(url, beforeExecuteCallback))
        { }

        public UrlCommand(string url, Action beforeExecuteCallback = null)
            : base(() => OpenUrl(url, beforeExecuteCallback))
        { }

        private static void OpenUrl(string url, Action beforeExecuteCallback)
        {
            beforeExecuteCallback?.Invoke();

            // Disposing the returned Process only releases its handle; the opened program keeps
            // running.
            using (Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true }))
            { }
        }
    }
}
