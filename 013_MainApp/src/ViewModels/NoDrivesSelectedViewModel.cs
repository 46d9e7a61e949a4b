/*
 * Placeholder shown when no drive is selected. It displays a count of supported volumes,
 * recomputed on view load and on every volume arrival or removal.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using MainApp.Library;
using MainApp.Messages;

namespace MainApp.ViewModels
{
	class NoDrivesSelectedViewModel : Screen,
		IHandle<VolumeArrivedMessage>,
		IHandle<VolumeRemovedMessage>
	{
		readonly VolumeInfosService _driveInfosService;

		public NoDrivesSelectedViewModel(IEventAggregator eventAggregator, VolumeInfosService driveInfosService)
		{
			_driveInfosService = driveInfosService;
			eventAggregator.SubscribeOnPublishedThread(this);
		}

		public Task HandleAsync(VolumeRemovedMessage message, CancellationToken cancellationToken)
		{
			return UpdateAsync();
		}

		protected override void OnViewLoaded(object view)
		{
			base.OnViewLoaded(view);
			UpdateAsync();
		}

		public Task HandleAsync(VolumeArrivedMessage message, CancellationToken cancellationToken)
		{
			return UpdateAsync();
		}

		private Task UpdateAsync()
		{
			return Task.Run(() =>
			{
				// The volumes are counted on a thread-pool thread.
				var drivesCount = _driveInfosService.SupportedVolumes.Count();
				// Exactly one drive uses the singular format; zero and two or more use the plural.
				// Example: 0 gives plural, 1 gives singular, 3 gives plural.
				this.CountText = string.Format(drivesCount == 1 ?
					MainApp.Properties.Resources.NoDrivesSelectedCountFormat_Single :
					MainApp.Properties.Resources.NoDrivesSelectedCountFormat_Plural,
					drivesCount);
			});
		}

		private string _countText;

		public string CountText
		{
			get { return _countText; }
			private set { Set(ref _countText, value); }
		}
	}
}
