/*
 * Drives the main content area and the licence banner. Contents switches between a no-drives
 * screen and the drive list only when the any-drives answer changes. Arrival and removal messages
 * that still leave at least one drive therefore keep the existing list, which refreshes itself.
 * The licence state, expiry dates and a prerelease product name become the three banner texts and
 * IsLicenseActive. Licence messages and a dispatcher timer set for the next trial or licence
 * expiry recompute them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using Caliburn.Micro;
using MainApp.Library;
using MainApp.Messages;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Licenses;
using IXDEFEN.RocketApp;
using WindowsInstaller;

namespace MainApp.ViewModels
{
	[PerRequest(typeof(MainContentViewModel))]
	class MainContentViewModel : Screen,
		IHandle<VolumeArrivedMessage>,
		IHandle<VolumeRemovedMessage>,
		IHandle<LicenseActiveFeaturesChangedMessage>,
		IHandle<LicenseStateChangedMessage>
	{
		readonly IWindowManager _windowManager;
		readonly IEventAggregator _eventAggregator;
		readonly VolumeInfosService _driveInfosService;

		/// <summary>
		/// Non-null only while a timer is waiting for the next expiry. Each re-arm stops and drops
		/// the old timer.
		/// </summary>
		DispatcherTimer _expiringLicenseUpdateTimer = null;

		public MainContentViewModel(IWindowManager windowManager,
		                        IEventAggregator eventAggregator,
		                        VolumeInfosService driveInfosService,
		                        LicenseService licenseService)
		{
			_windowManager = windowManager;
			_eventAggregator = eventAggregator;
			_driveInfosService = driveInfosService;
			this.License = licenseService.License;
			// The licence texts are filled before any view attaches. The timer is armed once here
			// and afterwards re-arms itself.
			UpdateLicenseInfo();
			StartExpiringLicenseUpdateTimer();
			eventAggregator.SubscribeOnUIThread(this);
		}

		protected override void OnViewLoaded(object view)
		{
			base.OnViewLoaded(view);
			// This is also the first fill of Contents, because the check below always rebuilds
			// while Contents is null.
			UpdateContentsAsync();
		}

		public ILicense License { get; }

		bool _anyDrives = false;

		public bool AnyDrives
		{
			get { return _anyDrives; }
			private set { Set(ref _anyDrives, value); }
		}

		Screen _contents;

		public Screen Contents
		{
			get { return _contents; }
			private set { Set(ref _contents, value); }
		}

		public async Task HandleAsync(VolumeArrivedMessage message, CancellationToken cancellationToken)
		{
			await UpdateContentsAsync();
		}

		public async Task HandleAsync(VolumeRemovedMessage message, CancellationToken cancellationToken)
		{
			await UpdateContentsAsync();
		}

		readonly object _contentsLock = new object();

		Task UpdateContentsAsync()
		{
			return Task.Run(() =>
			{
				// One run at a time, so a view load and a volume message don't both build contents.
				lock (_contentsLock)
				{
					var previousAnyDrives = AnyDrives;
					var volumes = _driveInfosService.SupportedVolumes;
					var anyDrives = volumes.Any();

					// Rebuilds only on the first run, or when volumes go from none to some or
					// back. Example: with one drive present, a second arriving keeps Contents;
					// removing the last drive switches to NoDrivesViewModel.
					if (Contents != null && previousAnyDrives == anyDrives)
						return;

					// AnyDrives is assigned before Contents so that the choice below reads the new
					// value.
					AnyDrives = anyDrives;

					Contents = !AnyDrives ?
						(Screen)new NoDrivesViewModel() :
						new DrivesListViewModel(_windowManager, _eventAggregator, _driveInfosService);
				}
			});
		}

		public Task HandleAsync(LicenseActiveFeaturesChangedMessage message, CancellationToken cancellationToken)
		{
			UpdateLicenseInfo();
			return Task.CompletedTask;
		}

		public Task HandleAsync(LicenseStateChangedMessage message, CancellationToken cancellationToken)
		{
			UpdateLicenseInfo();
			return Task.CompletedTask;
		}

		bool _isLicenseActive = false;
		string _licenseStateText = null;
		string _licenseStateSecondaryText = null;
		string _licenseActionText = null;

		public bool IsLicenseActive
		{
			get { return _isLicenseActive; }
			private set { Set(ref _isLicenseActive, value); }
		}

		public string LicenseStateText
		{
			get { return _licenseStateText; }
			private set { Set(ref _licenseStateText, value); }
		}

		public string LicenseStateSecondaryText
		{
			get { return _licenseStateSecondaryText; }
			private set { Set(ref _licenseStateSecondaryText, value); }
		}

		public string LicenseActionText
		{
			get { return _licenseActionText; }
			private set { Set(ref _licenseActionText, value); }
		}

		void UpdateLicenseInfo()
		{
			DebugWriter.DumpLicense(License);

			// A null License yields a null State and falls into the default branch.
			switch (License?.State)
			{
				case LicenseState.Valid:
					{
						this.IsLicenseActive = true;

						// For a valid licence the dates are checked in order: licence expiry, then
						// trial, then prerelease. Only the first date present sets the texts.
						if (License.LicenseExpirationDate.HasValue)
						{
							// Remaining days are fractional. Under one day shows the
							// less-than-a-day text, up to 30 days shows whole days truncated, and
							// more clears all three texts. Example: 12.8 shows 12, 30.0 still
							// shows 30, and 30.1 shows nothing.
							var licenseRemaining = (License.LicenseExpirationDate.Value - DateTime.UtcNow).TotalDays;
							if (licenseRemaining < 1.0)
							{
								this.LicenseStateText = MainApp.Properties.Resources.LicenseStateLicenseLessThanDay;
								this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStateRenewSecondary;
								this.LicenseActionText = MainApp.Properties.Resources.LicenseActionActivate;
							}
							else if (licenseRemaining <= 30.0)
							{
								this.LicenseStateText = string.Format(MainApp.Properties.Resources.LicenseStateLicenseDaysFormat, (int)licenseRemaining);
								this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStateRenewSecondary;
								this.LicenseActionText = MainApp.Properties.Resources.LicenseActionActivate;
							}
							else
							{
								this.LicenseStateText = null;
								this.LicenseStateSecondaryText = null;
								this.LicenseActionText = null;
							}
						}
						else if (License.TrialExpirationDate.HasValue)
						{
							// Trials have no upper limit, so any trial with a day or more left
							// shows its count. A date already past gives a negative value and
							// takes the less-than-a-day branch.
							var trialRemaining = (License.TrialExpirationDate.Value - DateTime.UtcNow).TotalDays;
							if (trialRemaining < 1.0)
							{
								this.LicenseStateText = MainApp.Properties.Resources.LicenseStateTrialLessThanDay;
								this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStateTrialSecondary;
								this.LicenseActionText = MainApp.Properties.Resources.LicenseActionActivate;
							}
							else
							{
								this.LicenseStateText = string.Format(MainApp.Properties.Resources.LicenseStateTrialDaysFormat, (int)trialRemaining);
								this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStateTrialSecondary;
								this.LicenseActionText = MainApp.Properties.Resources.LicenseActionActivate;
							}
						}
						else if (License.PrereleaseExpirationDate.HasValue)
						{
							var prereleaseRemaining = (License.PrereleaseExpirationDate.Value - DateTime.UtcNow).TotalDays;

							string productName = null;
							try
							{
								//
								// Find the product name.
								//
								var installerType = Type.GetTypeFromProgID("WindowsInstaller.Installer");
								var installer = (Installer)Activator.CreateInstance(installerType);
								var products = installer.RelatedProducts[global::MacDrive.MacDriveMsiPackage.UpgradeCode];
								if (products.Count > 0)
								{
									var productCode = products[0];
									productName = installer.ProductInfo[productCode, "ProductName"];
								}
							}
							catch
							{
								// Do nothing and leave at fallback.
							}
							productName = productName ?? "MacDrive 12 Beta";

							// Prerelease texts never offer an action button.
							if (prereleaseRemaining < 1.0)
							{
								this.LicenseStateText = string.Format(MainApp.Properties.Resources.LicenseStatePrereleaseLessThanDayFormat, productName);
								this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStatePrereleaseSecondary;
								this.LicenseActionText = null;
							}
							else
							{
								this.LicenseStateText = string.Format(MainApp.Properties.Resources.LicenseStatePrereleaseDaysFormat, (int)prereleaseRemaining, productName);
								this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStatePrereleaseSecondary;
								this.LicenseActionText = null;
							}
						}
						else
						{
							this.LicenseStateText = null;
							this.LicenseStateSecondaryText = null;
							this.LicenseActionText = null;
						}
					}
					break;

				case LicenseState.Expired:
					{
						this.IsLicenseActive = false;

						this.LicenseStateText = MainApp.Properties.Resources.LicenseStateExpired;
						this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStateNeedActiveSecondary;
						this.LicenseActionText = MainApp.Properties.Resources.LicenseActionManageEllipsis;

						// An expired prerelease keeps the expired headline but switches to the
						// prerelease secondary text and drops the action.
						if (License.PrereleaseExpirationDate.HasValue)
						{
							this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStatePrereleaseSecondary;
							this.LicenseActionText = null;
						}
					}
					break;

				// Inactive, invalid, any other state and no licence all get the invalid texts.
				case LicenseState.Inactive:
				case LicenseState.Invalid:
				default:
					{
						this.IsLicenseActive = false;

						this.LicenseStateText = MainApp.Properties.Resources.LicenseStateInvalid;
						this.LicenseStateSecondaryText = MainApp.Properties.Resources.LicenseStateNeedActiveSecondary;
						this.LicenseActionText = MainApp.Properties.Resources.LicenseActionManage;
					}
					break;
			}
		}

		/// <summary>
		/// Waits once until the earliest of the trial and licence expiry dates. On Tick it
		/// refreshes the texts and calls itself again, which either arms a new wait or stops.
		/// </summary>
		void StartExpiringLicenseUpdateTimer()
		{
			_expiringLicenseUpdateTimer?.Stop();
			_expiringLicenseUpdateTimer = null;

			if (this.License == null)
				return;

			// Takes the minimum of the non-null dates. With neither date present the sequence is
			// empty, and Min over nullable values returns null.
			var nextLicenseExpiration = new DateTime?[]
			{
				this.License.TrialExpirationDate,
				this.License.LicenseExpirationDate,
			}
			.Where(d => d != null)
			.Min();

			var utcNow = DateTime.UtcNow;
			// No timer is armed unless the licence is valid and its earliest expiry is still
			// ahead.
			if (this.License.State != LicenseState.Valid || nextLicenseExpiration == null || nextLicenseExpiration.Value <= utcNow)
			 	return;

			// The interval is the gap to the earliest expiry. Example: a trial ending in 2 days
			// and a licence ending in 10 gives about 2 days.
			_expiringLicenseUpdateTimer = new DispatcherTimer
			{
				Interval = (nextLicenseExpiration.Value - DateTime.UtcNow),
			};

			_expiringLicenseUpdateTimer.Tick += (sender, e) =>
			{
				// The re-arm call stops this timer first, so each timer fires at most once.
				UpdateLicenseInfo();
				StartExpiringLicenseUpdateTimer();
			};

			_expiringLicenseUpdateTimer.Start();
		}
	}
}
