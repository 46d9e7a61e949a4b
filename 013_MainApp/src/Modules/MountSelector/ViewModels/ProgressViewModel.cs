using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Caliburn.Micro;
using IXDEFEN.NativeIO;
using MainApp.Library;
using MainApp.Properties;
using IXDEFEN.Wizards;

namespace MainApp.Modules.MountSelector.ViewModels
{
	/// <summary>
	/// Final wizard page: runs the mount helper in the background, then closes the wizard on
	/// success or shows the error page on failure.
	/// </summary>
	class ProgressViewModel : Screen, IPage
	{
		public ProgressViewModel(MountWizardViewModel wizard)
		{
			_wizard = wizard;

			// In volume mode the selected ID must be a listed volume or First throws. In snapshot
			// mode ID 0 (the live-volume entry) matches no snapshot and falls back to the current
			// volume's name.
			var selectedVolumeOrSnapshotName = !_wizard.AsSnapshots
				? _wizard.ApfsVolume.VolumesInContainer.First(v => v.VolumeID == _wizard.SelectedID).Name
				: _wizard.ApfsVolume.SnapshotsInVolume.FirstOrDefault(s => s.SnapshotID == _wizard.SelectedID)?.Name ?? _wizard.ApfsVolume.CurrentVolume.Name;

			Title = String.Format(Resources.MountProgressTitleFormat, selectedVolumeOrSnapshotName);
		}

		public string Title { get; }

		public void Initialize(IPageContext context)
		{
			// Back and Finish stay hidden and Cancel disabled while the helper runs; nothing on
			// this page restores them.
			context.Navigator.Elements.Back.State = NavigationElementState.Hidden;
			context.Navigator.Elements.Finish.State = NavigationElementState.Hidden;
			context.Navigator.Elements.Cancel.State = NavigationElementState.Disabled;

			Task.Run(() => {
				var exePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ApfsSettings.exe");
				// Arguments are the mount point, the container GUID (volume mode) or volume GUID
				// (snapshot mode) in braced "B" format, the ID kind, then the selected ID.
				var exeArgs = $"{_wizard.ApfsVolume.MountPoint} {(!_wizard.AsSnapshots ? _wizard.ApfsVolume.ContainerGUID : _wizard.ApfsVolume.VolumeGUID):B} {(!_wizard.AsSnapshots ? "VolumeID" : "CheckpointID")} {_wizard.SelectedID}";

				var process = Process.Start(exePath, exeArgs);
				process.WaitForExit();

				var exitCode = process.ExitCode;
				process.Dispose();
				// A nonzero exit code is read as an HRESULT, a positive one as a Win32 error code, and
				// thrown, so the continuation sees a faulted task and shows the error page.
				if (exitCode != 0)
					throw Marshal.GetExceptionForHR(exitCode) ?? Marshal.GetExceptionForHR(HRESULT.FromWin32((ERROR)exitCode).Value);
			}).ContinueWith(t => {
				if (t.IsFaulted)
				{
					OnUIThread(() => {
						context.Navigator.NavigateTo(new ErrorViewModel(_wizard, t.Exception.Flatten().InnerException), NavigateOptions.NewNavigation);
					});
				}
				else
				{
					// The select mount dialog might get briefly left behind on this thread at the moment, so repost to queue after any such close event.
					OnUIThread(() => {
						_wizard.TryCloseAsync();
					});
				}
			});
		}

		private readonly MountWizardViewModel _wizard;
	}
}
