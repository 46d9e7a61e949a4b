/*
 * Singleton that opens the license once at construction, forwards its property changes as
 * event-aggregator messages, and shows the license wizard on request. Changes to state, trial or
 * license expiration, or activation all publish one shared message, and active-feature changes
 * publish another, both on a background thread. License stays null when none could be opened.
 * Disposing releases the license and clears the property.
 */
using System.ComponentModel;
using System.Windows;
using Caliburn.Micro;
using MainApp.Messages;
using IXDEFEN.Core;
using IXDEFEN.Licenses;
using IXDEFEN.Licenses.UI;
using IXDEFEN.RocketApp;

namespace MainApp.Library
{
    [Singleton]
    class LicenseService : Disposable, IStartable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;

        public LicenseService(IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            // TryOpen can yield null, so the change handler is attached only when a license
            // exists.
            this.License = Licenses.LicenseProvider.TryOpen();
            if(this.License != null)
            {
                this.License.PropertyChanged += License_PropertyChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            this.License?.Dispose();
            // With License cleared, later ShowLicenseWizard calls do nothing.
            this.License = null;
        }

        /// <summary>
        /// Empty on purpose, because all setup already happens in the constructor.
        /// </summary>
        public void Start()
        {
        }

        void License_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case nameof(ILicense.State):
                case nameof(ILicense.TrialExpirationDate):
                case nameof(ILicense.LicenseExpirationDate):
                case nameof(ILicense.HasBeenActivated):
				    // Both messages are shared Instance objects, so subscribers learn only that
				    // something changed, not what changed.
				    _eventAggregator.PublishOnBackgroundThreadAsync(LicenseStateChangedMessage.Instance);
					break;
                case nameof(ILicense.ActiveFeatures):
					_eventAggregator.PublishOnBackgroundThreadAsync(LicenseActiveFeaturesChangedMessage.Instance);
					break;
            }
        }

        public ILicense License { get; private set; }

        public void ShowLicenseWizard()
        {
            if(this.License != null)
            {
                // The wizard opens only after the refresh task finishes, whether it succeeded or
                // failed, because ContinueWith runs in both cases. The continuation runs off the
                // UI thread, so the dialog is marshalled to the dispatcher.
                this.License.RefreshAsync().ContinueWith(t =>
                {
                    // Invoke with an async lambda returns at the first await. The wizard is
                    // disposed only after the dialog closes, because disposal follows the await.
                    Application.Current.Dispatcher.Invoke(async () =>
                    {
                        var windowManager = IoC.Get<IWindowManager>();
                        using (var wizard = new LicenseWizard(this.License, new Licenses.LicenseUIParameters(this.License, Licenses.LicenseUIIntent.RegisterLicense)))
                        {
                            await windowManager.ShowDialogAsync(wizard.WindowViewModel);
                        }
                    });
                });
            }
        }
    }
}
