using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using IXDEFEN.Core;
using IXDEFEN.Devices.Storage;

namespace MainApp.Library
{
	/// <summary>
	/// Watches the temp folder for mount record files and raises arrival and departure events as
	/// records appear and vanish.
	/// </summary>
	internal class ImagedVolumesService : Disposable
	{
		private FileSystemWatcher _tempFolderWatcher;

		public event EventHandler<VolumeEventArgs> VolumeArrived;
		public event EventHandler<VolumeEventArgs> VolumeDeparted;

		protected override void Dispose(bool disposing)
		{
			_tempFolderWatcher?.Dispose();
			_tempFolderWatcher = null;
		}

		/// <summary>
		/// Machine-wide name, so every process using this name contends for the same mutex. It is
		/// waited for, and released when the returned hold is disposed on the same thread.
		/// </summary>
		private IDisposable AcquireMutex() => new MutexHold(new Mutex(false, "Global\\macdrive.dmgmounter.mount"));

		private sealed class MutexHold : IDisposable
		{
			private readonly Mutex _mutex;

			public MutexHold(Mutex mutex)
			{
				_mutex = mutex;
				_mutex.WaitOne();
			}

			public void Dispose()
			{
				_mutex.ReleaseMutex();
				_mutex.Dispose();
			}
		}

		public void Start()
		{
			using (AcquireMutex())
			{
				if (!Directory.Exists(_tempFolderPath))
					Directory.CreateDirectory(_tempFolderPath);

				_tempFolderWatcher = new FileSystemWatcher(_tempFolderPath, "mounted-*.xml");
				// Only creation and deletion raise events; edits to an existing record are not
				// seen.
				_tempFolderWatcher.NotifyFilter = NotifyFilters.FileName;
				_tempFolderWatcher.Created += TempFolderWatcher_Changed;
				_tempFolderWatcher.Deleted += TempFolderWatcher_Changed;
				// Watching starts before the initial scan, so a record created during the scan
				// still raises an event. The set drops duplicates.
				_tempFolderWatcher.EnableRaisingEvents = true;

				foreach (var imagedVolumeInfo in GetCurrentImagedVolumes())
					OnImagedVolumeAdded(imagedVolumeInfo);
			}
		}

		private IEnumerable<ImagedVolumeInfo> GetCurrentImagedVolumes()
		{
			foreach (var info in Directory.EnumerateFiles(_tempFolderPath, "mounted-*.xml", SearchOption.TopDirectoryOnly))
			{
				// Delete errors are ignored and the file is then loaded.
				try
				{
					File.Delete(info);

					if (!File.Exists(info))
						continue; // The stale file could be deleted because no other process holds it open anymore.
				}
				catch { }

				// Other processes may keep reading or delete the record while it is being loaded. A
				// record that is locked or not yet fully written is skipped until the next scan.
				XDocument document;
				try
				{
					using (var documentStream = new FileStream(info, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
						document = XDocument.Load(documentStream);
				}
				catch (IOException) { continue; }
				catch (XmlException) { continue; }

				// Lazy iterator: a record missing its attributes throws out of the enumeration and
				// ends the scan.
				yield return new ImagedVolumeInfo(document);
			}
		}

		private readonly object _lock = new object();
		private readonly HashSet<ImagedVolumeInfo> _imagedVolumes = new HashSet<ImagedVolumeInfo>();

		private void TempFolderWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			using (AcquireMutex())
			{
				lock (_lock)
				{
					// Materialised once, so both Except calls compare against the same scan.
					var latestVolumes = GetCurrentImagedVolumes().ToArray();
					var currentVolumes = new List<ImagedVolumeInfo>(_imagedVolumes);

					var removedVolumes = currentVolumes.Except(latestVolumes);
					var insertedVolumes = latestVolumes.Except(currentVolumes);

					foreach (var removedVolume in removedVolumes)
					{
						// Events fire on the watcher thread while the lock and mutex are held.
						if (_imagedVolumes.Remove(removedVolume))
							VolumeDeparted?.Invoke(this, new VolumeEventArgs(removedVolume));
					}

					foreach (var insertedVolume in insertedVolumes)
					{
						if (_imagedVolumes.Add(insertedVolume))
							VolumeArrived?.Invoke(this, new VolumeEventArgs(insertedVolume));
					}
				}
			}
		}

		private void OnImagedVolumeAdded(ImagedVolumeInfo imagedVolumeInfo)
		{
			lock (_lock)
			{
				if (_imagedVolumes.Add(imagedVolumeInfo))
					VolumeArrived?.Invoke(this, new VolumeEventArgs(imagedVolumeInfo));
			}
		}

		public IEnumerable<IVolume> ImagedVolumes
		{
			get
			{
				lock (_lock)
				{
					// Returns a copy, so callers can enumerate while the set changes.
					return new List<ImagedVolumeInfo>(_imagedVolumes);
				}
			}
		}


		/// <summary>
		/// Per-user temp folder.
		/// </summary>
		private static readonly string _tempFolderPath = Path.Combine(Path.GetTempPath(), "ixdefen.macdrive.disk-images");
	}
}
