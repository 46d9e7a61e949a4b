/*
 * Backs the modal password dialog for one volume. The constructor reads the volume's crypto state
 * to get the hint and crypto Guid. It also subscribes to the event log monitor and the storage
 * provider, so the dialog closes itself when that Guid is reported unlocked or when a volume with
 * the same GuidPath departs. Unlock sends the typed password, opens Explorer on the first mount
 * point and closes; on failure it shows the error text instead. Dispose must run after the dialog
 * closes to remove both subscriptions.
 */
using ApfsPasswordLibrary.Library;
using ApfsPasswordLibrary.Properties;
using Caliburn.Micro;
using IXDEFEN.Devices.Storage;
using System;
using System.Diagnostics;
using System.Windows.Controls;

namespace ApfsPasswordLibrary.ViewModels
{
	public class PasswordRequestViewModel : Screen, IDisposable
	{
		#region Data

		IStorageProvider _storage;
		IVolume _volume;
		Guid _volumeGuid;

		EventLogMonitor _events;

		string _userPassword = string.Empty;
		string _displayTitle = string.Empty;
        
		string _promptTemplate = Resources.ApfsPassword_Prompt;
		string _prompt = string.Empty;
		string _passwordLabelText = Resources.ApfsPassword_InputLabel;
		string _hintLabelText = Resources.ApfsPassword_HintLabel;
		
		bool _hintVisible = false;
		string _hint = "Test Hint";
		
		string _buttonTextHint = Resources.ApfsPassword_Button_ShowHint;
		bool _hintButtonEnabled = false;

		bool _canUnlock = false;
        string _errorText = Resources.ApfsPassword_BadPasswordError;
		bool _errorVisible = false;

        #endregion

        #region Bindable Properties

        public string DisplayTitle
		{
			get { return _displayTitle; }
			private set
			{
				Set(ref this._displayTitle, value);
			}
		}

		public string Prompt
		{
			get { return _prompt; }
			set
			{
				Set(ref this._prompt, value);
			}
		}
        
		public string PasswordLabelText
		{
			get { return _passwordLabelText; }
			private set
			{
				Set(ref this._passwordLabelText, value);
			}
		}
        
		public string HintLabelText
		{
			get { return _hintLabelText; }
			private set
			{
				Set(ref this._hintLabelText, value);
			}
		}

		/// <summary>
		/// Updates the button caption before the flag, and only on a real change, so each toggle
		/// switches between the show and hide texts.
		/// </summary>
		public bool HintVisible
		{
			get { return _hintVisible; }
			set
			{
				if (_hintVisible != value)
				{
					HintButtonText = (value) ? Resources.ApfsPassword_Button_HideHint : Resources.ApfsPassword_Button_ShowHint;
					Set(ref this._hintVisible, value);
				}
			}
		}

		/// <summary>
		/// The hint button stays disabled for a null or empty hint, which includes a failed state
		/// read.
		/// </summary>
		public string Hint
		{
			get { return _hint; }
			set
			{
				Set(ref this._hint, value);

				this.HintButtonEnabled = !string.IsNullOrEmpty(_hint);
			}
		}

		public string HintButtonText
		{
			get { return _buttonTextHint; }
			set
			{
				Set(ref this._buttonTextHint, value);
			}
		}

		public bool HintButtonEnabled
		{
			get { return _hintButtonEnabled; }
			set
			{
				Set(ref this._hintButtonEnabled, value);
			}
		}

		/// <summary>
		/// Forces the value to false when the volume no longer reports as ready APFS, for example
		/// if it is ejected while the user types.
		/// </summary>
		public bool CanUnlock
		{
			get { return _canUnlock; }
			set
			{
				bool canUnlock = value;

				if (_volume != null)
				{
					if (ApfsVolume.IsVolumeAPFS(_volume) == false)
					{
						canUnlock = false;
					}
				}

				Set(ref this._canUnlock, canUnlock);
			}
		}

		public bool ErrorVisible
		{
			get { return _errorVisible; }
			set
			{
				Set(ref this._errorVisible, value);
			}
		}

		public string ErrorText
		{
			get { return _errorText; }
			set
			{
				Set(ref this._errorText, value);
			}
		}
		#endregion
		
		/// <summary>
		/// Fills the prompt with a fixed name and sets no volume or subscriptions, so Unlock does
		/// nothing with this instance.
		/// </summary>
		public PasswordRequestViewModel()
		{
            Prompt = string.Format(_promptTemplate, "Volume Name");
        }

		public PasswordRequestViewModel(IVolume volume, IStorageProvider storage, EventLogMonitor events)
		{
			_volume = volume;

			_events = events;
			_events.VolumeUnlocked += OnVolumeUnlocked;

			_storage = storage;
			_storage.VolumeDeparted += OnVolumeDeparted;

			DisplayTitle = volume.FriendlyName;
			Prompt = string.Format(_promptTemplate, volume.FriendlyName);

			if (ApfsVolume.IsVolumeAPFS(volume))
			{
				ApfsVolume v = new ApfsVolume(volume);
				ApfsCryptoState cryptoState = v.GetCryptoState();
                
				Hint = cryptoState.PasswordHint;
                // Stays Guid.Empty when the volume is not APFS.
                _volumeGuid = cryptoState.VolumeCryptoID;
            }
		}

		/// <summary>
		/// Compares the crypto Guid from the log record with the one read from the crypto state;
		/// records for other volumes are ignored.
		/// </summary>
		void OnVolumeUnlocked(Guid volumeGuid)
		{
			if (_volumeGuid.Equals(volumeGuid))
			{
				TryCloseAsync();
			}
		}

		/// <summary>
		/// Departure events carry the IVolume rather than the crypto Guid, so the match is by
		/// GuidPath.
		/// </summary>
		void OnVolumeDeparted(object sender, VolumeEventArgs e)
		{
			if (e.Volume.GuidPath == _volume.GuidPath)	
			{
				TryCloseAsync();
			}
		}

		/// <summary>
		/// The view passes the PasswordBox itself because WPF does not allow binding to its
		/// Password property. Any edit hides the last error.
		/// </summary>
		public void OnPasswordChanged(PasswordBox source)
		{
			_userPassword = source.Password;
			this.CanUnlock = _userPassword.Length > 0;
			this.ErrorVisible = false;
		}

		public void Cancel()
		{
			TryCloseAsync();
		}

		/// <summary>
		/// Explorer opens only after Authenticate returns without throwing. Any exception from
		/// opening the device or from the control call keeps the dialog open and shows the error
		/// text.
		/// </summary>
		public void Unlock()
		{
			if (_volume != null)
			{
				try
				{
					ApfsVolume v = new ApfsVolume(_volume);

					v.Authenticate(_userPassword);

					string volumePath = GetVolumeMountPoint(_volume);
					if (string.IsNullOrEmpty(volumePath) == false)
					{
						_ = Process.Start("Explorer.exe", volumePath);
					}

					TryCloseAsync();
				}
				catch
				{
					this.ErrorVisible = true;
				}
			}
		}

		/// <summary>
		/// Returns the first non-empty mount point, or an empty string, in which case Explorer is
		/// not started.
		/// </summary>
		string GetVolumeMountPoint(IVolume volume)
		{
			foreach (var mountPoint in volume.MountPoints)
			{
				if (string.IsNullOrEmpty(mountPoint) == false)
				{
					return mountPoint;
				}
			}

			return string.Empty;
		}

		public void ToggleHint()
		{
			this.HintVisible = !this.HintVisible;
		}

		/// <summary>
		/// Removes both handlers. Without this, the monitor and the storage provider would keep
		/// calling a closed dialog.
		/// </summary>
		public void Dispose()
		{
			if (_events != null)
			{
				_events.VolumeUnlocked -= OnVolumeUnlocked;
				_events = null;
			}

			if (_volume != null)
			{
				_volume = null;
			}

			if (_storage != null)
			{
				_storage.VolumeDeparted -= OnVolumeDeparted;
				_storage = null;
			}
		}
	}
}
