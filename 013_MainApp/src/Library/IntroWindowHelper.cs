/*
 * Decides whether the introduction dialog opens by itself and builds its three pages from resource
 * strings and packaged images.
 */
using System;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using IntroWindow.ViewModels;
using Microsoft.Win32;

namespace MainApp.Library
{
	internal static class IntroWindowHelper
	{
		public static bool ShouldShowAutomatically {
			get {
				using (var general = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\IXDEFEN\MacDrive\12\General")) {
					if (general != null) {
						// Only an integer value of 0 suppresses the intro; a missing key, a
						// missing or non-integer value, or any other number falls through to the
						// first-run setting.
						if (general.GetValue("ShowIntroOnFirstRun") is int showIntroOnFirstRun && showIntroOnFirstRun == 0) {
							return false;
						}
					}
				}

				return Properties.Settings.Default.IsFirstRun;
			}
		}

		public static void Show(IWindowManager windowManager) {
			var pages = new[] {
				new IntroPageViewModel(Properties.Resources.IntroWelcomeTitle, new BitmapImage(new Uri("pack://application:,,,/MacDrive;component/Resources/various-drives.jpg")), Properties.Resources.IntroWelcomeBody),
				new IntroPageViewModel(Properties.Resources.IntroJustWorksTitle, new BitmapImage(new Uri("pack://application:,,,/MacDrive;component/Resources/explorer-sample.png")), Properties.Resources.IntroJustWorksBody),
				new IntroPageViewModel(Properties.Resources.IntroFormatRepairTitle, new BitmapImage(new Uri("pack://application:,,,/MacDrive;component/Resources/macdrive-sample.png")), Properties.Resources.IntroFormatRepairBody),
			};

			// The returned task is not awaited, so Show does not wait for the dialog to close.
			windowManager.ShowDialogAsync(new IntroWindowViewModel(Properties.Resources.IntroWelcomeTitle, pages));
		}

	}
}
