// Stands in for the Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes
// packages, which no registry serves: only the members IXDEFEN.Telemetry calls. Crashes keeps a
// report of each unhandled exception in a folder and offers the pending reports in the background
// once started, asking the app's callbacks whether to process them and to wait for the user. There
// is no App Center service to send to here, so sending a report fails and the report stays pending.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static void Start(string appSecret, params Type[] services)
		{
			if (services.Contains(typeof(Crashes.Crashes)))
				Crashes.Crashes.Start();
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
	}
}

namespace Microsoft.AppCenter.Crashes
{
	public delegate bool ShouldProcessErrorReportCallback(ErrorReport report);
	public delegate bool ShouldAwaitUserConfirmationCallback();
	public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);
	public delegate void SendingErrorReportEventHandler(object sender, SendingErrorReportEventArgs e);
	public delegate void SentErrorReportEventHandler(object sender, SentErrorReportEventArgs e);
	public delegate void FailedToSendErrorReportEventHandler(object sender, FailedToSendErrorReportEventArgs e);

	public enum UserConfirmation { DontSend, Send }

	public class ErrorReport
	{
		internal string Path;
	}

	public class ErrorAttachmentLog
	{
	}

	public class SendingErrorReportEventArgs : EventArgs
	{
	}

	public class SentErrorReportEventArgs : EventArgs
	{
	}

	public class FailedToSendErrorReportEventArgs : EventArgs
	{
		public object Exception { get; internal set; }
	}

	public static class Crashes
	{
		static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft.AppCenter", "Crashes");
		static readonly List<ErrorReport> AwaitingConfirmation = new List<ErrorReport>();
		static int _started;

		public static ShouldProcessErrorReportCallback ShouldProcessErrorReport;
		public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation;
		public static GetErrorAttachmentsCallback GetErrorAttachments;
		public static event SendingErrorReportEventHandler SendingErrorReport;
		public static event SentErrorReportEventHandler SentErrorReport;
		public static event FailedToSendErrorReportEventHandler FailedToSendErrorReport;

		internal static void Start()
		{
			if (Interlocked.Exchange(ref _started, 1) == 1)
				return;
			AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
			{
				Directory.CreateDirectory(Folder);
				File.WriteAllText(Path.Combine(Folder, Guid.NewGuid() + ".txt"), e.ExceptionObject.ToString());
			};
			Task.Run(() => ProcessPendingReports());
		}

		static void ProcessPendingReports()
		{
			if (!Directory.Exists(Folder))
				return;
			var reports = Directory.GetFiles(Folder, "*.txt").Select(path => new ErrorReport { Path = path })
				.Where(report => ShouldProcessErrorReport?.Invoke(report) ?? true).ToList();
			if (reports.Count == 0)
				return;
			lock (AwaitingConfirmation)
				AwaitingConfirmation.AddRange(reports);
			if (!(ShouldAwaitUserConfirmation?.Invoke() ?? false))
				NotifyUserConfirmation(UserConfirmation.Send);
		}

		public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
		{
			ErrorReport[] reports;
			lock (AwaitingConfirmation)
			{
				reports = AwaitingConfirmation.ToArray();
				AwaitingConfirmation.Clear();
			}
			foreach (var report in reports)
			{
				// A report the user chose not to send is dropped, so it is not offered again.
				if (userConfirmation == UserConfirmation.DontSend)
				{
					File.Delete(report.Path);
					continue;
				}
				GetErrorAttachments?.Invoke(report);
				SendingErrorReport?.Invoke(null, new SendingErrorReportEventArgs());
				FailedToSendErrorReport?.Invoke(null, new FailedToSendErrorReportEventArgs
				{
					Exception = new InvalidOperationException("No App Center service is reachable from here; the report stays pending."),
				});
			}
		}
	}
}
