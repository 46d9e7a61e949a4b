/*
 * Keeps an observable list of supported volumes in step with the volume service and shows a
 * details pane for the selected one. Loading the view and every volume arrival or removal message
 * run the same refresh. That refresh reads the volumes on a thread-pool thread, then edits the
 * list on the UI thread. Setting SelectedDrive replaces DetailsContent with a details view for
 * that volume, or a placeholder when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using MainApp.Library;
using MainApp.Messages;
using IXDEFEN.Devices.Storage;

namespace MainApp.ViewModels
{
	class DrivesListViewModel : Screen,
		IHandle<VolumeArrivedMessage>,
		IHandle<VolumeRemovedMessage>
	{
		DriveItemViewModel _selectedDrive = null;
		readonly IWindowManager _windowManager;
		readonly IEventAggregator _eventAggregator;
		readonly VolumeInfosService _driveInfosService;

		public ObservableCollection<DriveItemViewModel> Drives { get; } = new ObservableCollection<DriveItemViewModel>();

		public DrivesListViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, VolumeInfosService driveInfosService)
		{
			_windowManager = windowManager;
			_eventAggregator = eventAggregator;
			_driveInfosService = driveInfosService;
			eventAggregator.SubscribeOnPublishedThread(this);
		}

		protected override void OnViewLoaded(object view)
		{
			base.OnViewLoaded(view);
			UpdateDriveListAsync();
		}

		public DriveItemViewModel SelectedDrive
		{
			get { return _selectedDrive; }
			set
			{
				Set(ref _selectedDrive, value);

				// A new details view model is created on every set, even when the same drive is
				// set again.
				DetailsContent = SelectedDrive != null ?
					new DriveDetailsViewModel(_windowManager, _eventAggregator, SelectedDrive.Volume) :
					(Screen)new NoDrivesSelectedViewModel(_eventAggregator, _driveInfosService);
			}
		}

		Screen _detailsContent;

		public Screen DetailsContent
		{
			get { return _detailsContent; }
			private set { Set(ref _detailsContent, value); }
		}

		Task UpdateDriveListAsync()
		{
			return Task.Run(() =>
			{
				// Only this read runs off the UI thread. The Drives collection is changed only
				// inside OnUIThread.
				var currentVolumes = _driveInfosService.SupportedVolumes;

				OnUIThread(() =>
				{
					var previousVolumes = Drives.Select(vm => vm.Volume).ToList();

					// The lists are compared by volume equality. Volumes no longer reported are
					// removed, new ones are appended, and ones present in both keep their existing
					// view models. Example: list {A,B} and service {B,C} removes A and adds C,
					// giving {B,C}.
					var volumesToRemove = previousVolumes.Except(currentVolumes).ToList();
					var volumesToAdd = currentVolumes.Except(previousVolumes).ToList();

					foreach (var driveToRemove in volumesToRemove)
					{
						var vmToRemove = Drives.FirstOrDefault(d => d.Volume.Equals(driveToRemove));
						if (vmToRemove != null)
							Drives.Remove(vmToRemove);
					}

					// Both groups are created on each refresh and given only to drives added in
					// this run, so earlier drives keep their earlier group objects. Imaged volumes
					// go to the disk-image group and all others to the other group.
					var macVolumes = new GroupViewModel(MainApp.Properties.Resources.DrivesListGroupMacVolumes, 0);
					var diskImages = new GroupViewModel(MainApp.Properties.Resources.DrivesListGroupDiskImages, 0);

					foreach (var v in volumesToAdd)
					{
						var vm = new DriveItemViewModel(_eventAggregator, v, v is IImagedVolumeInfo ? diskImages : macVolumes);
						Drives.Add(vm);
					}

					// A first drive is picked only when nothing is selected, including on the
					// first load.
					if (SelectedDrive == null)
						SelectedDrive = Drives.FirstOrDefault();
				});
			});
		}

		public Task HandleAsync(VolumeRemovedMessage message, CancellationToken cancellationToken)
		{
			return UpdateDriveListAsync();
		}

		public Task HandleAsync(VolumeArrivedMessage message, CancellationToken cancellationToken)
		{
			return UpdateDriveListAsync();
		}
	}

	/// <summary>
	/// Holds the group label and sort key attached to each drive item. Both groups built here use
	/// sort 0.
	/// </summary>
	class GroupViewModel
	{
		public GroupViewModel(string name, int sort)
		{
			Name = name;
			Sort = sort;
		}

		public string Name { get; }
		public int Sort { get; }
	}
}
