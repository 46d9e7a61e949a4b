/*
 * Backs the main window. It holds the licence and the injected main content view model and exposes
 * a frozen logo image. When the view attaches it may open the intro window, then clears the
 * first-run setting. Licence messages reload the logo, but the path is fixed, so the same image is
 * loaded each time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using MainApp.Library;
using MainApp.Messages;
using IXDEFEN.Licenses;
using IXDEFEN.RocketApp;

namespace MainApp.ViewModels
{
	[PerRequest(typeof(MainWindowViewModel))]
	class MainWindowViewModel : Screen,
		IHandle<LicenseActiveFeaturesChangedMessage>,
		IHandle<LicenseStateChangedMessage>
	{
		readonly IWindowManager _windowManager;

		public MainWindowViewModel(IWindowManager windowManager,
		                           IEventAggregator eventAggregator,
		                           LicenseService licenseService,
		                           MainContentViewModel contents)
		{
			DebugWriter.Write("Main window creation starting.");
			_windowManager = windowManager;
			this.License = licenseService.License;
			this.Contents = contents;
			UpdateLogo();
			eventAggregator.SubscribeOnPublishedThread(this);
			DebugWriter.Write("Main window creation complete.");
		}

		void UpdateLogo()
		{
			var image = new BitmapImage(new Uri("pack://application:,,,/MacDrive;component/Resources/" + "logo-generic" + ".png"));
			// Freezing makes the bitmap read-only, so it can be used from threads other than the
			// one that created it.
			image.Freeze();
			this.CurrentLogo = image;
		}

		protected override void OnViewAttached(object view, object context)
		{
			DebugWriter.Write("Main window init starting.");

			base.OnViewAttached(view, context);
			// The decision to show the intro is made here, before IsFirstRun is cleared and saved
			// below.
			ShowIntroIf();

			// Clear the IsFirstRun setting once intro has been handled.
			if (Properties.Settings.Default.IsFirstRun)
			{
				// The flag is written and saved only when it is still set, so later launches skip
				// the save.
				Properties.Settings.Default.IsFirstRun = false;
				Properties.Settings.Default.Save();
			}

			DebugWriter.Write("Main window init complete.");
		}

		void ShowIntroIf()
		{
			if (!IntroWindowHelper.ShouldShowAutomatically)
				return;

			//
			// Offload the work to a background thread, then show the intro on the UI thread
			// using IScreen.OnUIThread().
			//
			Task.Run(() =>
			{
				// The intro opens as a separate UI-thread call after OnViewAttached has returned,
				// not inside it.
				this.OnUIThread(() =>
				{
					IntroWindowHelper.Show(_windowManager);
				});
			});
		}

		public Task HandleAsync(LicenseActiveFeaturesChangedMessage message, CancellationToken cancellationToken)
		{
			UpdateLogo();
			return Task.CompletedTask;
		}

		public Task HandleAsync(LicenseStateChangedMessage message, CancellationToken cancellationToken)
		{
			UpdateLogo();
			return Task.CompletedTask;
		}

		public ILicense License { get; }
		public MainContentViewModel Contents { get; }

		private ImageSource _currentLogo;

		public ImageSource CurrentLogo
		{
			get { return _currentLogo; }
			private set { Set(ref _currentLogo, value); }
		}
	}
}
