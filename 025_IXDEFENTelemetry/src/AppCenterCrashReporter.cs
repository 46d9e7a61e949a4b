/*
 * Drives the crash-report consent dialog on top of AppCenter Crashes. Start registers the Crashes
 * callbacks, arms a 30-second timer and starts AppCenter. When AppCenter asks for confirmation,
 * the timer is stopped and a task dialog is queued on the captured main dispatcher. Choosing Send
 * keeps the window open on a progress page, and that page tells AppCenter to send. The sent or
 * failed event then moves the same window to a result page. The page methods use the window
 * captured in Created, so they rely on the dialog having been shown first.
 */
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using IXDEFEN.TaskDialogs;
using ErrorAttachmentLog = Microsoft.AppCenter.Crashes.ErrorAttachmentLog;

namespace IXDEFEN.Telemetry
{
    /// <summary>
    /// Shows a dialog that allows the user to submit crash info to IXDEFEN,
    /// via AppCenter.
    /// </summary>
    internal static class AppCenterCrashReporter
    {
        /// <summary>
        /// Simple name of the entry assembly, used as the dialog title and in its wording.
        /// </summary>
        private static readonly string _assemblyName
            = Assembly.GetEntryAssembly().GetName().Name;
        /// <summary>
        /// One static source, so the task handed out by Start can complete only once per process.
        /// </summary>
        private static readonly TaskCompletionSource<bool> _taskCompletionSource
            = new TaskCompletionSource<bool>();
        /// <summary>
        /// Captured when the class is first touched, so it is the dispatcher of that thread. The
        /// dialog is shown on it, and the timeout shuts it down.
        /// </summary>
        private static readonly Dispatcher _mainThreadDispatcher
            = Dispatcher.CurrentDispatcher;

        private static TaskDialog _taskDialog;
        /// <summary>
        /// Set from the Created event; every later page is shown by navigating this window.
        /// </summary>
        private static TaskDialogWindow _taskDialogWindow;

        internal static Task<bool> Start(string appSecret)
        {
            // AppCenter can get stuck on network operations when it fails to
            // detect network connectivity, so give up after a while.
            // https://github.com/microsoft/AppCenter/issues/791
            var timer = new DispatcherTimer() {
                Interval = TimeSpan.FromSeconds(30)
            };
            // Fires only if AppCenter has not asked for confirmation within the interval, because
            // that request stops the timer.
            timer.Tick += (sender, e) => {
                timer.Stop();
                _mainThreadDispatcher.InvokeShutdown();
            };
            timer.Start();

            Crashes.ShouldProcessErrorReport = report => true;

            // Returning true makes AppCenter hold the report until NotifyUserConfirmation is
            // called from the dialog.
            Crashes.ShouldAwaitUserConfirmation = () => {
                timer.Stop();

                StartTaskDialog();
                return true;
            };

            Crashes.SendingErrorReport += (e, args) => {};

            Crashes.FailedToSendErrorReport += (e, args) => {
                // The cast yields null for a non-Exception value, and the failure page then shows
                // no content text.
                ShowSendFailedPage(args.Exception as Exception);
            };

            Crashes.SentErrorReport += (e, args) => {
                ShowSendSucceededPage();
            };

            // An empty array, so reports go out with no attachments.
            Crashes.GetErrorAttachments = (ErrorReport errorReport) => {
                return new ErrorAttachmentLog[0];
            };

            AppCenter.Start(appSecret, typeof(Crashes));

            // The task completes only when the dialog closes: true if the user chose to send,
            // false if it closed on Don't Send.
            return _taskCompletionSource.Task;
        }

        /// <summary>
        /// Builds the consent dialog and queues it on the main dispatcher instead of showing it
        /// inside AppCenter's callback.
        /// </summary>
        private static void StartTaskDialog()
        {
            _taskDialog = new TaskDialog()
            {
                CanBeCancelled  =      false,
                CanBeMinimized  =      false,
                Content         = $"Do you want to help improve {_assemblyName}"
                +                  " by sending anonymous information about"
                +                  " this error to IXDEFEN?\n\nThis information"
                +                  " will be used only to improve IXDEFEN products,"
                +                  " and will not be shared or sold.",
                DefaultButtonID = TaskDialogButtonID.Yes,
                MainIcon        = TaskDialogCommonIcon.Warning,
                MainInstruction = $"{_assemblyName} stopped unexpectedly",
                WindowTitle     = _assemblyName
            };

            // Custom buttons reuse the Yes and No IDs, so the click handler and the result check
            // below can test them directly.
            _taskDialog.AddCustomButton("Send Information", TaskDialogButtonID.Yes);
            _taskDialog.AddCustomButton("Don't Send", TaskDialogButtonID.No);

            // The sender is the live window, kept so the other pages can replace this one inside
            // it.
            _taskDialog.Created += (sender, e) => {
                _taskDialogWindow = (TaskDialogWindow)sender;
            };

            _taskDialog.ButtonClicked += (sender, e) => {
                // Cancelling keeps the dialog open on Yes so it can show progress. Don't Send is
                // not cancelled, so the report is dropped, the dialog closes and Show returns No;
                // after Yes it closes from a later page's Cancel or Close.
                if (e.ButtonID == TaskDialogButtonID.Yes) {
                    e.Cancelled = true;
                    ShowProgressPage();
                } else if (e.ButtonID == TaskDialogButtonID.No) {
                    Crashes.NotifyUserConfirmation(UserConfirmation.DontSend);
                }
            };

            // Show blocks until the window finally closes, after any later pages.
            _mainThreadDispatcher.BeginInvoke((Action)(() => {
                var result = _taskDialog.Show();
                // Any result other than No counts as true. Closing the Sent or Failed page with
                // Close, or the progress page with Cancel, therefore reports true.
                _taskCompletionSource.SetResult(
                    result.ButtonResult != TaskDialogButtonID.No);
            }));
        }

        /// <summary>
        /// Replaces the current page with an error page in the same window; its Close button ends
        /// the dialog.
        /// </summary>
        private static void ShowSendFailedPage(Exception exception)
        {
            var assemblyName = Assembly.GetEntryAssembly().GetName().Name;

            var page = new TaskDialog()
            {
                CanBeCancelled  = true,
                CanBeMinimized  = false,
                CommonButtons   = TaskDialogCommonButtons.Close,
                Content         = exception?.Message,
                MainIcon        = TaskDialogCommonIcon.Error,
                MainInstruction = "Couldn't send error information",
                WindowTitle     = assemblyName
            };

            _taskDialogWindow.NavigatePage(page);
        }

        /// <summary>
        /// Replaces the progress page with a thank-you page whose content carries a support
        /// hyperlink.
        /// </summary>
        private static void ShowSendSucceededPage()
        {
            var assemblyName = Assembly.GetEntryAssembly().GetName().Name;

            var page = new TaskDialog()
            {
                CanBeCancelled  = true,
                CanBeMinimized  = false,
                CommonButtons   = TaskDialogCommonButtons.Close,
                Content         = "If this problem persists, please contact"
                +                 " <a href=\"https://support.vendor.example/support\">IXDEFEN Suppport</a>.",
                ContentSupportsHyperlinks = true,
                MainIcon        = TaskDialogCommonIcon.Information,
                MainInstruction = $"Thanks for helping improve {assemblyName}",
                WindowTitle     = assemblyName
            };

            // Opens the clicked link with the shell. Any exception is swallowed so the dialog
            // stays usable.
            page.HyperlinkClicked += (sender, e) => {
                try {
                    System.Diagnostics.Process.Start(e.Url);
                } catch {
                    // Do nothing.
                }
            };

            _taskDialogWindow.NavigatePage(page);
        }

        /// <summary>
        /// Shows a marquee while sending. Confirmation is given only once this page exists.
        /// </summary>
        private static void ShowProgressPage()
        {
            var assemblyName = Assembly.GetEntryAssembly().GetName().Name;

            var page = new TaskDialog()
            {
                CanBeCancelled      = false,
                CanBeMinimized      = false,
                CommonButtons       = TaskDialogCommonButtons.Cancel,
                Content             = "Please wait...",
                ProgressBarStyle    = TaskDialogProgressBarStyle.Marquee,
                MainIcon            = TaskDialogCommonIcon.Warning,
                MainInstruction     = "Sending error information",
                WindowTitle         = assemblyName
            };

            // Sending starts only after the page is built, so the Sent or Failed event that
            // navigates away finds this page already in place.
            page.DialogConstructed += (sender, e) => {
                _taskDialogWindow.SetProgressBarMarquee(true, 15);
                Crashes.NotifyUserConfirmation(UserConfirmation.Send);
            };

            _taskDialogWindow.NavigatePage(page);
        }
    }
}
