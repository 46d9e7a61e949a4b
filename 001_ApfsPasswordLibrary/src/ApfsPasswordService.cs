/*
 * Watches for encrypted APFS volumes and asks the user for their passwords, one dialog at a time.
 * Volumes come from three sources: the storage provider's list at Start, its arrival events, and
 * path notifications from the multi-volume monitor. Each software-encrypted volume is pushed onto
 * a blocking queue, but only while this process holds the cross-session gate. A background task
 * drains the queue and shows a modal dialog on the UI dispatcher for every volume that is ready
 * and still locked. Unlock records from the event log are forwarded through VolumeUnlocked.
 */
using ApfsPasswordLibrary.Library;
using ApfsPasswordLibrary.ViewModels;
using Caliburn.Micro;
using IXDEFEN.Core;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace ApfsPasswordLibrary
{
	public class ApfsPasswordService : IStartable, IDisposable
	{
		#region Data
			
		/// <summary>
		/// Producer-consumer queue: Start and the event handlers add, and the single worker in
		/// ProcessVolumeQueue takes. Nothing stops a volume from being queued twice, but the
		/// worker's unlocked check skips repeats.
		/// </summary>
		BlockingCollection<IVolume> pendingPasswordRequests = new BlockingCollection<IVolume>();

		/// <summary>
		/// GlobalExecutionGate adds the "Global\" prefix, so every session on the machine shares
		/// this one semaphore.
		/// </summary>
		const string MUTEX_NAME = "_IXDEFEN_APFS_PASSWORD_MUTEX";

		GlobalExecutionGate gate;

		IWindowManager _windowManager;
		LocalDeviceProvider _devices;
		IStorageProvider _storage;
		EventLogMonitor _events;
		ApfsMultiVolumeMonitor _volumeSwitchMonitor;

		#endregion

		#region Events

		public delegate void VolumeUnlockedEvent(Guid volumeCryptoID);

		/// <summary>
		/// Carries the crypto Guid from the log record, not the volume's GuidPath.
		/// </summary>
		public event VolumeUnlockedEvent VolumeUnlocked;

		public ApfsPasswordService(IWindowManager windowManager)
		{
			_windowManager = windowManager;

			this.gate = new GlobalExecutionGate(MUTEX_NAME);
		}

		#endregion

		#region IStartable

		public void Start()
		{
			_devices = new LocalDeviceProvider();
			_storage = new StorageProvider(_devices);

			_storage.VolumeArrived += OnVolumeArrived;

			_events = new EventLogMonitor();
			_events.VolumeUnlocked += OnVolumeUnlocked;

			_volumeSwitchMonitor = new ApfsMultiVolumeMonitor();
			_volumeSwitchMonitor.VolumeChanged += OnApfsVolumeChanged;
			_volumeSwitchMonitor.Start();
			
			_devices.Start();
			_storage.Start();

			// Handles volumes already present. Once LockGate succeeds it keeps returning true, so
			// in the process that wins the gate every candidate is queued, and in any other
			// process none are.
			foreach (var v in _storage.Volumes)
			{
				if (IsVolumeSupported(v))
				{
					if (CanVolumeBeUnlocked(v))
					{
						if (gate.LockGate())
						{
							EnqueueVolume(v);
						}
					}
				}
			}

			// Starts the worker after the initial scan; volumes added before this wait in the
			// queue.
			Task.Run(ProcessVolumeQueue);
		}

		#endregion

		/// <summary>
		/// Paths not in the storage list are ignored. No file-system check happens here, so
		/// CanVolumeBeUnlocked alone decides.
		/// </summary>
		private void OnApfsVolumeChanged(string path)
		{
			IVolume volume = FindVolumeByPath(path);

			if (volume != null)
			{
				if (CanVolumeBeUnlocked(volume))
				{
					if (gate.LockGate())
					{
						EnqueueVolume(volume);
					}
				}
			}
		}

		private void OnVolumeUnlocked(Guid volumeGuid)
		{
			VolumeUnlocked?.Invoke(volumeGuid);
		}

		void OnVolumeArrived(object sender, VolumeEventArgs e)
		{
			IVolume volume = e.Volume;

			if (IsVolumeSupported(volume))
			{
				if (CanVolumeBeUnlocked(volume))
				{
					if (gate.LockGate())
					{
						EnqueueVolume(volume);
					}
				}
			}
		}
		
		public ApfsCryptoState GetCryptoState(IVolume volume)
		{
			ApfsVolume v = new ApfsVolume(volume);
			return v.GetCryptoState();

		}

		private void EnqueueVolume(IVolume volume)
		{
			pendingPasswordRequests.Add(volume);
		}

		/// <summary>
		/// GetConsumingEnumerable blocks while the queue is empty and ends after CompleteAdding.
		/// State is checked again at dequeue because the volume may have been unlocked or gone not
		/// ready while it waited. Any exception ends the loop, and no further dialogs are shown.
		/// </summary>
		private void ProcessVolumeQueue()
		{
			try
			{
				foreach (IVolume v in pendingPasswordRequests.GetConsumingEnumerable())
				{
					if ((v != null) && v.IsReady && (!IsVolumeAlreadyUnlocked(v)))
					{
						ShowPasswordWindow(v);
					}
				}
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Bypasses the queue, the gate and the encryption checks; a path not found does nothing.
		/// </summary>
		public void ShowPasswordWindowByPath(string path)
		{
			IVolume v = FindVolumeByPath(path);
			if (v != null)
			{
				ShowPasswordWindow(v);
			}
		}

		private IVolume FindVolumeByPath(string path)
		{
			foreach (IVolume v in _storage.Volumes)
			{
				if (v.GuidPath == path)
				{
					return v;
				}
			}

			return null;
		}

		/// <summary>
		/// Dispatcher.Invoke blocks the caller until the lambda finishes on the UI thread, and Wait
		/// holds it until the dialog closes. The using then disposes the view model, which removes
		/// its handlers from _storage and _events.
		/// </summary>
		public void ShowPasswordWindow(IVolume volume)
		{
			System.Windows.Application.Current.Dispatcher.Invoke
			(
				() =>
					{
						using (PasswordRequestViewModel vm = new PasswordRequestViewModel(volume, _storage, _events))
						{
							_windowManager.ShowDialogAsync(vm).Wait();
						}
					}
			);
		}

		private bool IsVolumeSupported(IVolume volume)
		{
			return ApfsVolume.IsVolumeAPFS(volume);
		}

		/// <summary>
		/// A candidate is encrypted but not hardware-encrypted. A failed state read gives all-false
		/// flags, so the result is false.
		/// </summary>
		private bool CanVolumeBeUnlocked(IVolume volume)
		{
			try
			{
				ApfsVolume v = new ApfsVolume(volume);
				ApfsCryptoState cryptoState = v.GetCryptoState();

				return cryptoState.IsEncrypted && (!cryptoState.UsesHardwareEncryption);
			}
			catch (Exception)
			{

			}

			return false;
		}

		/// <summary>
		/// Any failure counts as still locked, so the dialog is still shown.
		/// </summary>
		private bool IsVolumeAlreadyUnlocked(IVolume volume)
		{
			try
			{
				ApfsVolume v = new ApfsVolume(volume);
				ApfsCryptoState cryptoState = v.GetCryptoState();

				return cryptoState.IsUnlocked;

			}
			catch(Exception)
			{ }


			return false; 
		}

		public void Dispose()
		{
			// Detached first, so a volume change still arriving finds the storage and the queue.
			if (_volumeSwitchMonitor != null)
			{
				_volumeSwitchMonitor.VolumeChanged -= OnApfsVolumeChanged;
				_volumeSwitchMonitor.Dispose();
			}

			if (_storage != null)
			{
				_storage.VolumeArrived -= OnVolumeArrived;
				_storage.Dispose();
				_storage = null;
			}

			if (_devices != null)
			{
				_devices.Dispose();
				_devices = null;
			}

			if (pendingPasswordRequests != null)
			{
				// Ends the worker's consuming loop.
				pendingPasswordRequests.CompleteAdding();
				pendingPasswordRequests.Dispose();
				pendingPasswordRequests = null;
			}

			if (_events != null)
			{
				_events.VolumeUnlocked -= OnVolumeUnlocked;
				_events.Dispose();
				_events = null;
			}
				
			// Disposing releases the semaphore if this process held it, so another process's
			// service can take it on its next LockGate call.
			if (gate != null)
			{
				gate.Dispose();
				gate = null;
			}
		}


	}
}
