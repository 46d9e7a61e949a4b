/*
 * Shows the details of one volume: its file system, encryption state, icon, label, RAID layout and
 * capacity, as notifying properties for binding. The constructor reads the crypto state for APFS
 * volumes, subscribes to the password service's unlock event and to label-change and foreground
 * messages, then starts a background refresh. UpdateAsync fills the icon, name and format text on
 * a worker thread and also starts UpdateSizeInfoAsync, which recomputes the fill ratio and the
 * size and file-count line. Loading the view starts a five-minute timer for that size refresh. For
 * APFS, UpdateCurrentVolumeAndSnapshot counts sibling volumes and snapshots to decide which change
 * commands are offered, and it runs again after either mount dialog closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using ApfsPasswordLibrary;
using ApfsPasswordLibrary.Library;

using Caliburn.Micro;

using MacDrive;

using MainApp.Library;
using MainApp.Library.Native;
using MainApp.Messages;
using MainApp.Modules.MountSelector.ViewModels;
using MainApp.Properties;

using ApfsVolume = MainApp.Library.ApfsVolume;

using IXDEFEN.Devices.Storage;
using IXDEFEN.Shell;
using IXDEFEN.Units;

namespace MainApp.ViewModels
{
    /// <summary>
    /// Both message types are delivered on the UI thread, because the constructor subscribes with
    /// SubscribeOnUIThread.
    /// </summary>
    internal class DriveDetailsViewModel
        : Screen
        , IHandle<DriveLabelChanged>
        , IHandle<WindowEnteredForeground>
    {
        private readonly IWindowManager _windowManager;
        private readonly IVolume _volume;
        /// <summary>
        /// Resolved from the IoC container rather than passed in; it supplies the crypto state, the
        /// unlock event and the password window.
        /// </summary>
        private readonly ApfsPasswordService _passwordService;

        /// <summary>
        /// Set only by UpdateCurrentVolumeAndSnapshot. It stays null for non-APFS volumes and
        /// whenever its construction throws. ChangeVolume and ChangeSnapshot hand it to the mount
        /// wizard as it stands.
        /// </summary>
        private ApfsVolume _apfsVolume;

        /// <summary>
        /// Stays Guid.Empty until UpdateEncryptionStatus sees an encrypted volume. OnVolumeUnlocked
        /// matches incoming IDs against it.
        /// </summary>
        private Guid _volumeCryptoID = Guid.Empty;
        private string _currentSource;
        private bool _isEncrypted;
        private bool _usesHardwareEncryption;
        private bool _isUnlocked;
        private bool _showUnlockButton;
        private bool _showOpenButton;
        private bool _showHardwareEncryptionWarning;
        private double _fullRatio;
        private string _name;
        private string _sizeAndFileCounts;
        private string _format;
        private ImageSource _icon;
        private string _password;
        private bool _fileAndFoldersCountsVisible;
        private bool _canChangeVolumes;
        private string _changeVolumesText;
        private bool _canChangeSnapshots;
        private string _changeSnapshotsText;
        private bool _canChangeVolumesOrSnapshots;
        private bool _canChangeVolumesAndSnapshots;

        public DriveDetailsViewModel(IWindowManager windowManager,
                                     IEventAggregator eventAggregator,
                                     IVolume volume)
        {
            _windowManager = windowManager;
            _volume = volume;
            _passwordService = IoC.Get<ApfsPasswordService>();
            _passwordService.VolumeUnlocked += OnVolumeUnlocked;

            // Crypto state is queried only for APFS. Other file systems keep IsEncrypted false, so
            // ShowUnlockButton stays false.
            if (IsApfs)
            {
                UpdateEncryptionStatus(volume);
            }

            // Open and Unlock start out as opposites: an encrypted, locked volume without hardware
            // encryption shows Unlock only, and every other case shows Open.
            ShowOpenButton = !ShowUnlockButton;

            eventAggregator.SubscribeOnUIThread(this);
            // Not awaited, so the constructor returns before icon, name, format and sizes are
            // filled in, and the bound properties start out null or zero.
            UpdateAsync();
        }

        /// <summary>
        /// Unlock is offered only when the volume is encrypted, locked and not hardware-encrypted.
        /// For example, encrypted, hardware-encrypted and locked gives no Unlock button but turns
        /// the hardware warning on. The crypto ID is overwritten only for encrypted volumes, so an
        /// earlier ID survives a later unencrypted result.
        /// </summary>
        private void UpdateEncryptionStatus(IVolume volume)
        {
            ApfsCryptoState state = _passwordService.GetCryptoState(volume);
            IsEncrypted = state.IsEncrypted;
            UsesHardwareEncryption = state.UsesHardwareEncryption;
            IsUnlocked = state.IsUnlocked;
            ShowUnlockButton = IsEncrypted && !UsesHardwareEncryption && !IsUnlocked;
            ShowHardwareEncryptionWarning = UsesHardwareEncryption;
            if (state.IsEncrypted)
            {
                _volumeCryptoID = state.VolumeCryptoID;
            }
        }

        /// <summary>
        /// Raised by the shared service for any volume; the crypto ID match filters out the others.
        /// On a match the view switches from Unlock to Open, and UpdateAsync reruns so the format
        /// text takes the unlocked wording.
        /// </summary>
        private void OnVolumeUnlocked(Guid volumeCryptoID)
        {
            if (_volumeCryptoID.Equals(volumeCryptoID))
            {
                IsUnlocked = true;
                ShowUnlockButton = false;
                ShowOpenButton = true;
                UpdateAsync();
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the name the volume reports.
        /// </summary>
        public bool IsApfs => _volume.FileSystemName == "APFS";

        /// <summary>
        /// Builds a new array on each call. The match is exact, so any spelling outside these five
        /// is not treated as HFS.
        /// </summary>
        public bool IsHfsVariant => new[] { "HFS", "HFS+", "HFSJ", "HFSX", "HFSXJ" }.Contains(_volume.FileSystemName);

        /// <summary>
        /// Repair is offered for HFS-family volumes that are not mounted images.
        /// </summary>
        public bool CanRepair => IsHfsVariant && !CanUnmountImage;

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            if (IsApfs)
            {
                // Volume and snapshot information is read when the view loads, not in the
                // constructor.
                UpdateCurrentVolumeAndSnapshot();
            }

            // Each view load starts a timer that refreshes size figures every five minutes until
            // that view unloads.
            var timer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMinutes(5)
            };
            // Tick fires on the dispatcher thread. UpdateSizeInfoAsync moves the work to the
            // thread pool, and its Task is discarded.
            timer.Tick += (sender, e) => UpdateSizeInfoAsync();
            timer.Start();
            ((FrameworkElement)view).Unloaded += (sender, e) => timer.Stop();
        }

        private void UpdateCurrentVolumeAndSnapshot()
        {
            try
            {
                _apfsVolume = new ApfsVolume(_volume);
                // VolumesInContainer includes this volume, hence the minus one. For example, a
                // container of 3 volumes gives 2 others, which enables Change Volumes and picks
                // the plural text.
                int volumes = _apfsVolume.VolumesInContainer.Count() - 1;
                CanChangeVolumes = volumes > 0;
                ChangeVolumesText = string.Format(
                    volumes == 1
                        ? Resources.DriveDetailsChangeVolumesFormat_Single
                        : Resources.DriveDetailsChangeVolumesFormat_Plural,
                    volumes);
                // Snapshots are not reduced by one, yet changing needs more than one. With exactly
                // 1 snapshot, the singular text is shown but Change Snapshots stays disabled.
                int snapshots = _apfsVolume.SnapshotsInVolume.Count();
                CanChangeSnapshots = snapshots > 1;
                ChangeSnapshotsText = string.Format(
                    snapshots == 1
                        ? Resources.DriveDetailsChangeSnapshotsFormat_Single
                        : Resources.DriveDetailsChangeSnapshotsFormat_Plural,
                    snapshots);
                // Derived from the two flags above, so they must be set after them. If anything in
                // the try throws, all flags keep their earlier values.
                CanChangeVolumesOrSnapshots = CanChangeVolumes || CanChangeSnapshots;
                CanChangeVolumesAndSnapshots = CanChangeVolumes && CanChangeSnapshots;
            }
            catch
            {
                // ignored
            }

            // Runs even after an exception above. When there is no APFS volume or no current
            // snapshot, it falls back to the image source of a mounted image, and it is null for
            // any other volume.
            CurrentSource = _apfsVolume?.CurrentSnapshot?.Name ?? ((_volume as IImagedVolumeInfo)?.Source);
        }

        public string CurrentSource
        {
            get => _currentSource;
            private set => Set(ref _currentSource, value);
        }

        /// <summary>
        /// When the volume has no mount point, the task changes nothing, and icon, name and format
        /// keep their earlier values.
        /// </summary>
        private void UpdateAsync()
        {
            Task.Run(() =>
            {
                string mountPoint = MountPoint;
                if (mountPoint is not null)
                {
                    var shInfo = SHFileInfo.ForPath(mountPoint);
                    Icon = shInfo.LargeIcon;
                    Name = shInfo.DisplayName;

                    string format;

                    // Picks the same format text as UpdateEncryptionDetails but leaves the button
                    // flags alone.
                    if (IsEncrypted)
                    {
                        format = IsUnlocked
                            ? string.Format(APFS_ENCRYPTED_AND_UNLOCKED, _volume.FileSystemName)
                            : string.Format(APFS_ENCRYPTED_AND_LOCKED, _volume.FileSystemName);
                    }
                    else
                    {
                        format = _volume.FileSystemName;
                    }

                    // RAID wraps the format built so far in the Apple RAID or software RAID
                    // template. The level text comes from a resource key built from the level
                    // value. A missing key yields null, which string.Format renders as empty.
                    RAID_VOLUME? raid = RAIDVolume.TryGetRaidVolume(mountPoint);
                    if (raid.HasValue)
                    {
                        if (raid.Value.Style ==  RAID_STYLE.AppleRAID)
                        {
                            format = string.Format(
                                Resources.DriveDetailsFormatAppleRaid,
                                format,
                                Resources.ResourceManager.GetString($"RAIDLevel_{raid.Value.Level}"));
                        }
                        else
                        {
                            format = string.Format(
                                Resources.DriveDetailsFormatSoftRaid,
                                format,
                                Resources.ResourceManager.GetString($"RAIDLevel_{raid.Value.Level}"));
                        }
                    }

                    Format = format;
                }
            });
            // The size refresh starts alongside the task above rather than after it.
            UpdateSizeInfoAsync();
        }

        /// <summary>
        /// Re-derives the button flags and format text from the current state; called after
        /// UpdateEncryptionStatus when a label changes. For a locked, hardware-encrypted volume it
        /// leaves ShowUnlockButton as it was and sets ShowOpenButton false.
        /// </summary>
        private void UpdateEncryptionDetails()
        {
            string format;

            if (IsEncrypted)
            {
                ShowHardwareEncryptionWarning = UsesHardwareEncryption;
                if (IsUnlocked)
                {
                    ShowUnlockButton = false;
                    ShowOpenButton = true;
                    format = string.Format(APFS_ENCRYPTED_AND_UNLOCKED, _volume.FileSystemName);
                }
                else
                {
                    if (!UsesHardwareEncryption)
                    {
                        ShowUnlockButton = true;
                    }

                    ShowOpenButton = false;
                    format = string.Format(APFS_ENCRYPTED_AND_LOCKED, _volume.FileSystemName);
                }
            }
            else
            {
                ShowUnlockButton = false;
                ShowOpenButton = true;
                format = _volume.FileSystemName;
            }

            Format = format;
        }

        private Task UpdateSizeInfoAsync() => Task.Run(() =>
        {
            // The cast to double applies to the numerator before dividing, so the ratio is not
            // truncated to zero. For example, 500 GB total with 125 GB free gives (500 - 125) /
            // 500 = 0.75.
            FullRatio = (double)(_volume.TotalCapacity - _volume.AvailableCapacity) / _volume.TotalCapacity;
            var sizeFreeOfInfo = string.Format(
                Resources.DriveDetailsSizeFreeOfFormat,
                ByteSize.ToString(_volume.AvailableCapacity),
                ByteSize.ToString(_volume.TotalCapacity));
            string fileAndFolders = GetFileAndFoldersCounts();
            // Null or empty parts are dropped before joining, so a non-Mac volume shows only the
            // free-of-total text, with no trailing separator.
            SizeAndFileCounts = string.Join(
                " • ",
                new[] { sizeFreeOfInfo, fileAndFolders }.Where(s => !string.IsNullOrEmpty(s)));
        });

        public string Path => _volume.GuidPath;

        /// <summary>
        /// Null when the volume has no mount points; UpdateAsync checks for that before touching
        /// the shell.
        /// </summary>
        public string MountPoint => _volume.MountPoints.FirstOrDefault();

        public bool IsEncrypted
        {
            get => _isEncrypted;
            private set => Set(ref _isEncrypted, value);
        }

        public bool UsesHardwareEncryption
        {
            get => _usesHardwareEncryption;
            private set => Set(ref _usesHardwareEncryption, value);
        }

        public bool IsUnlocked
        {
            get => _isUnlocked;
            private set => Set(ref _isUnlocked, value);
        }

        /// <summary>
        /// These three visibility flags have public setters, unlike the state properties above.
        /// </summary>
        public bool ShowUnlockButton
        {
            get => _showUnlockButton;
            set => Set(ref _showUnlockButton, value);
        }

        public bool ShowOpenButton
        {
            get => _showOpenButton;
            set => Set(ref _showOpenButton, value);
        }

        public bool ShowHardwareEncryptionWarning
        {
            get => _showHardwareEncryptionWarning;
            set => Set(ref _showHardwareEncryptionWarning, value);
        }

        public double FullRatio
        {
            get => _fullRatio;
            private set => Set(ref _fullRatio, value);
        }

        public string Name
        {
            get => _name;
            private set => Set(ref _name, value);
        }

        public string SizeAndFileCounts
        {
            get => _sizeAndFileCounts;
            private set => Set(ref _sizeAndFileCounts, value);
        }

        public string Format
        {
            get => _format;
            private set => Set(ref _format, value);
        }

        public ImageSource Icon
        {
            get => _icon;
            private set => Set(ref _icon, value);
        }

        public string Password
        {
            get => _password;
            set => Set(ref _password, value);
        }

        public bool FileAndFoldersCountsVisible
        {
            get => _fileAndFoldersCountsVisible;
            private set => Set(ref _fileAndFoldersCountsVisible, value);
        }

        /// <summary>
        /// Returns empty for non-Mac volumes and for a volume with no files and no folders. Returns
        /// null if reading the counts throws. UpdateSizeInfoAsync drops both cases.
        /// </summary>
        private string GetFileAndFoldersCounts()
        {
            try
            {
                long fileCount, folderCount;
                if (_volume.IsMacVolume())
                {
                    IMacVolume mv = MacVolume.FromVolumeInfo(_volume);
                    fileCount = mv.FileCount;
                    folderCount = mv.FolderCount;
                }
                else
                {
                    return string.Empty;
                }

                if (fileCount == 0 && folderCount == 0)
                {
                    return string.Empty;
                }

                // The branches choose singular or plural resource text for each count. For
                // example, 0 files and 3 folders misses every special case and uses the
                // plural-plural string.
                if (fileCount == 1 && folderCount == 1)
                {
                    return string.Format(
                        Resources.DriveDetailsFileCount_FileFolder,
                        fileCount,
                        folderCount);
                }

                if (fileCount == 1)
                {
                    return string.Format(
                        Resources.DriveDetailsFileCount_FileFolders,
                        fileCount,
                        folderCount);
                }

                if (folderCount == 1)
                {
                    return string.Format(
                        Resources.DriveDetailsFileCount_FilesFolder,
                        fileCount,
                        folderCount);
                }

                return string.Format(
                    Resources.DriveDetailsFileCount_FilesFolders,
                    fileCount,
                    folderCount);
            }
            catch
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// Coming back to the foreground re-reads only capacities and counts, not the label or the
        /// encryption state.
        /// </summary>
        public Task HandleAsync(WindowEnteredForeground message, CancellationToken cancellationToken) => UpdateSizeInfoAsync();

        /// <summary>
        /// Acts only when the changed mount point belongs to this volume. Name is set at once on
        /// the UI thread; for APFS, encryption state is then re-queried before UpdateAsync
        /// refreshes the rest in the background.
        /// </summary>
        public Task HandleAsync(DriveLabelChanged message, CancellationToken cancellationToken)
        {
            if (_volume.MountPoints.Contains(message.MountPoint))
            {
                var shInfo = SHFileInfo.ForPath(_volume.MountPoints.First());
                Name = shInfo.DisplayName;
                if (IsApfs)
                {
                    UpdateEncryptionStatus(_volume);
                    UpdateEncryptionDetails();
                }

                UpdateAsync();
            }

            return Task.CompletedTask;
        }

        public bool CanChangeVolumes
        {
            get => _canChangeVolumes;
            private set => Set(ref _canChangeVolumes, value);
        }

        public string ChangeVolumesText
        {
            get => _changeVolumesText;
            private set => Set(ref _changeVolumesText, value);
        }

        public bool CanChangeSnapshots
        {
            get => _canChangeSnapshots;
            private set => Set(ref _canChangeSnapshots, value);
        }

        public string ChangeSnapshotsText
        {
            get => _changeSnapshotsText;
            private set => Set(ref _changeSnapshotsText, value);
        }

        public bool CanChangeVolumesOrSnapshots
        {
            get => _canChangeVolumesOrSnapshots;
            private set => Set(ref _canChangeVolumesOrSnapshots, value);
        }

        public bool CanChangeVolumesAndSnapshots
        {
            get => _canChangeVolumesAndSnapshots;
            private set => Set(ref _canChangeVolumesAndSnapshots, value);
        }

        public async Task ChangeVolume()
        {
            // Waits for the wizard dialog to close, then recounts volumes and snapshots and
            // re-reads the current source.
            await _windowManager.ShowDialogAsync(new MountWizardViewModel(_apfsVolume, asSnapshots: false));
            UpdateCurrentVolumeAndSnapshot();
        }

        public async Task ChangeSnapshot()
        {
            await _windowManager.ShowDialogAsync(new MountWizardViewModel(_apfsVolume, asSnapshots: true));
            UpdateCurrentVolumeAndSnapshot();
        }

        /// <summary>
        /// A volume counts as a mounted image when it implements IImagedVolumeInfo, which carries
        /// the ID of the mounting process.
        /// </summary>
        public bool CanUnmountImage => _volume is IImagedVolumeInfo;

        /// <summary>
        /// Walks the top-level windows until one belongs to the mounting process, posts to it, and
        /// returns false to stop the walk. If that process owns no window, nothing is sent.
        /// </summary>
        public void UnmountImage()
        {
            int mountingProcessID = (_volume as IImagedVolumeInfo).ProcessID;
            NativeMethods.EnumWindows(
                (hwnd, lParam) =>
                {
                    NativeMethods.GetWindowThreadProcessId(hwnd, out int processId);
                    if (processId == mountingProcessID)
                    {
                        // WM_QUIT Posted to the mounting tool which will gracefully shutdown, unmounting the image
                        // before exiting.
                        NativeMethods.PostMessage(hwnd, 0x12, IntPtr.Zero, IntPtr.Zero);
                        return false;
                    }

                    return true;
                },
                IntPtr.Zero);
        }

        /// <summary>
        /// Opens the service's password window for this volume, keyed by its GUID path.
        /// </summary>
        public void DecryptVolume() => _passwordService.ShowPasswordWindowByPath(_volume.GuidPath);

        /// <summary>
        /// Read once, when the class is first used. Each template takes the file system name as its
        /// format argument.
        /// </summary>
        private static string APFS_ENCRYPTED_AND_LOCKED = Resources.DriveDetailsFormatEncryptedLocked;
        private static string APFS_ENCRYPTED_AND_UNLOCKED = Resources.DriveDetailsFormatEncryptedUnlocked;
    }
}
