/*
 * Opens the product license and pushes its state to kernel drivers whenever key license fields
 * change. The constructor swallows any failure to open the license, leaving License null and the
 * verifier unset. Start runs the verifier and refreshes the license on a separate STA thread. A
 * relevant property change opens a fresh license, waits for its refresh, converts it to a fixed
 * native structure and sends it by DeviceIoControl to the generic and APFS driver devices, and to
 * the RAID device only when neither of two service registry keys exists. Dispose detaches the
 * handler and disposes the license.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MacDriveService.Library.Native;
using Microsoft.Win32;
using IXDEFEN.Core;
using IXDEFEN.Licenses;
using IXDEFEN.NativeIO;
using IXDEFEN.Threading;

namespace MacDriveService.Library
{
    internal class LicenseService : Disposable
    {
        /// <summary>
        /// Registry paths under HKEY_LOCAL_MACHINE. If either key exists, the RAID driver device is
        /// not sent license data.
        /// </summary>
        private const string SOFTRAID_DRIVER_INSTALL_PATH_0 = "SYSTEM\\CurrentControlSet\\Services\\SoftRAID";
        private const string SOFTRAID_DRIVER_INSTALL_PATH_1 = "SYSTEM\\CurrentControlSet\\Services\\SRDisk";

        /// <summary>
        /// Win32 device namespace paths opened with read and write access to reach each driver.
        /// </summary>
        private static string MACDRIVE_FILE_SYSTEM_PATH_GENERIC = "\\\\.\\MacDrive";
        private static string MACDRIVE_FILE_SYSTEM_PATH_APFS = "\\\\.\\MacDriveApfsDriver";
        private static string MACDRIVE_FILE_SYSTEM_PATH_RAID = "\\\\.\\MacDriveRAIDBusDriver";

        private const NativeFile.DeviceAccessFlags DeviceAccess =
            NativeFile.DeviceAccessFlags.GenericRead | NativeFile.DeviceAccessFlags.GenericWrite;

        private LicenseVerifier _licenseVerifier;

        /// <summary>
        /// Any exception from opening is discarded, so callers must handle a null License. The
        /// handler and verifier are attached only when a license was opened.
        /// </summary>
        public LicenseService()
        {
            try
            {
                License = global::Licenses.LicenseProvider.Open();
            }
            catch (Exception)
            {
            }

            if (License != null)
            {
                ((INotifyPropertyChanged)License).PropertyChanged += License_OnPropertyChanged;
                _licenseVerifier = new LicenseVerifier(License);
            }
        }

        public ILicense License { get; }

        protected override void Dispose(bool disposing)
        {
            if (License != null)
            {
                ((INotifyPropertyChanged)License).PropertyChanged -= License_OnPropertyChanged;
                License.Dispose();
            }
        }

        /// <summary>
        /// The refresh runs on its own STA thread, so Start returns without waiting for it.
        /// </summary>
        public void Start()
        {
            if (_licenseVerifier != null)
            {
                _licenseVerifier.Start();
            }

            STATask.Run(() => RefreshLicense());
        }

        /// <summary>
        /// A separate license instance is opened for the refresh. Any exception from opening or
        /// starting the refresh is discarded.
        /// </summary>
        private void RefreshLicense()
        {
            try
            {
                using (ILicense license = global::Licenses.LicenseProvider.Open())
                {
                    license.RefreshAsync();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only these five property names trigger a push to the drivers. Any other change is
        /// ignored.
        /// </summary>
        private void License_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            if (propertyName == "State" || propertyName == "TrialExpirationDate" ||
                propertyName == "LicenseExpirationDate" || propertyName == "SupportExpirationDate" ||
                propertyName == "HasBeenActivated")
            {
                SendLicenseToDrivers();
            }
        }

        /// <summary>
        /// A fresh license is opened and refreshed so the drivers get current values, not those of
        /// the instance that raised the event.
        /// </summary>
        private void SendLicenseToDrivers()
        {
            ILicense license = global::Licenses.LicenseProvider.Open();
            // The sends run only after the refresh task finishes. The final continuation disposes
            // the license whether the sends succeed or throw. A throw at one device skips the
            // devices after it.
            license.RefreshAsync().ContinueWith((Task t) =>
            {
                LICENSE_INFORMATION licenseInformation = GenerateLicenseInformation(license);
                using (NativeFile genericDriver = NativeFile.OpenDevice(MACDRIVE_FILE_SYSTEM_PATH_GENERIC, DeviceAccess))
                {
                    genericDriver.DeviceIoControl(IOCTL.MACDRIVE_IOCTL_SET_DRIVER_PROPERTY, licenseInformation);
                }

                using (NativeFile apfsDriver = NativeFile.OpenDevice(MACDRIVE_FILE_SYSTEM_PATH_APFS, DeviceAccess))
                {
                    apfsDriver.DeviceIoControl(IOCTL.MACDRIVE_IOCTL_SET_DRIVER_PROPERTY, licenseInformation);
                }

                if (!IsSoftRAIDDriverInstalled())
                {
                    using (NativeFile raidDriver = NativeFile.OpenDevice(MACDRIVE_FILE_SYSTEM_PATH_RAID, DeviceAccess))
                    {
                        raidDriver.DeviceIoControl(IOCTL.MACDRIVE_IOCTL_SET_DRIVER_PROPERTY, licenseInformation);
                    }
                }
            }).ContinueWith((Task t) => license.Dispose());
        }

        /// <summary>
        /// The key is set first so the drivers can tell which property the buffer holds. Expired
        /// maps to EXPIRED, Valid to OK, and Inactive or any other state to UNKNOWN.
        /// </summary>
        private LICENSE_INFORMATION GenerateLicenseInformation(ILicense license)
        {
            LICENSE_INFORMATION information = default(LICENSE_INFORMATION);
            information.Key = DEVPROPKEYS.MACDRIVE_PROPERTY_LICENSE_INFORMATION;
            switch (license.State)
            {
                case LicenseState.Expired:
                    information.LicenseState = LICENSE_STATE.EXPIRED;
                    break;
                case LicenseState.Inactive:
                    information.LicenseState = LICENSE_STATE.UNKNOWN;
                    break;
                case LicenseState.Valid:
                    information.LicenseState = LICENSE_STATE.OK;
                    break;
                default:
                    information.LicenseState = LICENSE_STATE.UNKNOWN;
                    break;
            }

            // Uses the earlier of the trial and licence end dates, as a Windows file time in 100
            // ns UTC units. For example, a trial that ends 10 days before the licence gives the
            // trial's time. With neither date it is 0.
            information.ExpirationTime = new DateTime?[] { license.TrialExpirationDate, license.LicenseExpirationDate }
                .Where(date => date.HasValue)
                .Select(date => date.Value)
                .Select(date => (ulong)date.ToFileTime())
                .DefaultIfEmpty()
                .Min();
            return information;
        }

        /// <summary>
        /// The second key is read only when the first is absent. The result is true if either key
        /// exists, with no check of its values.
        /// </summary>
        private bool IsSoftRAIDDriverInstalled()
        {
            bool installed = false;
            if (!installed)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SOFTRAID_DRIVER_INSTALL_PATH_0))
                {
                    if (key != null)
                    {
                        installed = true;
                    }
                }
            }

            if (!installed)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SOFTRAID_DRIVER_INSTALL_PATH_1))
                {
                    if (key != null)
                    {
                        installed = true;
                    }
                }
            }

            return installed;
        }
    }
}
