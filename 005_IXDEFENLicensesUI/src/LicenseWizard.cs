/*
 * Holds the license and UI parameters for a licensing wizard, builds its window view model with a
 * localized title and an icon, and opens it on a start page that receives the wizard itself. It
 * owns at most one license flow at a time: replacing CurrentFlow disposes the previous flow, and
 * disposing the wizard disposes the current one.
 */
namespace IXDEFEN.Licenses.UI
{
    using IXDEFEN.Core;
    using IXDEFEN.Licenses.Flow;
    using IXDEFEN.Licenses.UI.Properties;
    using IXDEFEN.Licenses.UI.ViewModels;
    using IXDEFEN.Wizards;
    using IXDEFEN.Wizards.ViewModels;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    public class LicenseWizard : Disposable
    {
        private LicenseFlow _currentFlow;

        public LicenseWizard(ILicense license, ILicenseUIParameters parameters)
        {
            License = license;
            Parameters = parameters;

            WindowViewModel = new WizardWindowViewModel() { Title = string.Format(Resources.LicenseWizardTitle, parameters.ProductName), Icon = new BitmapImage(new Uri("pack://application:,,,/IXDEFEN.Licenses.UI;component/Resources/lockIcon64.png"))};
            WindowViewModel.Pages.Add(new StartPageViewModel(this));
        }

        public ILicense License { get; }

        public ILicenseUIParameters Parameters { get; }

        public WizardWindowViewModel WindowViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            _currentFlow?.Dispose();
            _currentFlow = null;
        }

        internal LicenseFlow CurrentFlow
        {
            get
            {
                return _currentFlow;
            }

            set
            {
                // Assigning null just disposes and clears the current flow.
                _currentFlow?.Dispose();
                _currentFlow = value;
            }
        }
    }
}
