/*
 * Reads installed-product details from Windows Installer by upgrade code, and can start a repair
 * of that product through msiexec. ProductService, a started singleton, first checks that the
 * product is installed and only then builds a ProductInfo. When the product is absent, its product
 * property stays null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using IXDEFEN.Core;
using IXDEFEN.RocketApp;
using WindowsInstaller;

namespace MainApp.Library
{
    class ProductInfo
    {
        public ProductInfo(string upgradeCode)
        {
            this.UpgradeCode = upgradeCode;
            // Installer failures are swallowed and leave ProductCode, version and location null.
            // Only the name gets a fixed fallback afterwards.
            try
            {
                var msiInstaller = (Installer)Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));

                var relatedProducts = msiInstaller.RelatedProducts[upgradeCode];
                if(relatedProducts.Count > 0)
                {
                    // When several installs share the upgrade code, the first related product
                    // wins.
                    this.ProductCode = relatedProducts[0];
                    this.ProductName = msiInstaller.ProductInfo[this.ProductCode, "ProductName"];
                    this.ProductVersion = msiInstaller.ProductInfo[this.ProductCode, "VersionString"];
                    this.InstallLocation = msiInstaller.ProductInfo[this.ProductCode, "InstallLocation"];
                }
            }
            catch
            {
            }
            this.ProductName = this.ProductName ?? "MacDrive 12";
        }

        public string ProductName { get; private set; }
        public string ProductVersion { get; private set; }
        public string InstallLocation { get; private set; }

        public string ProductCode { get; private set; }
        public string UpgradeCode { get; private set; }
        public void InitiateProductRepair()
        {
            try
            {
                // /f with amus forces every file to be reinstalled and rewrites machine and user
                // registry entries and shortcuts. /qb+ shows basic UI and /norestart suppresses a
                // reboot. A failure to launch msiexec is ignored.
                Process.Start("msiexec.exe", $"/famus {this.ProductCode} /qb+ /norestart");
            }
            catch (Win32Exception)
            {
            }
        }
    }

    [Singleton]
    class ProductService : IStartable
    {
        private const string MacDriveUpgradeCode = "{B6916668-60EA-4EE6-AC3E-DA8989868EC0}";

        public void Start()
        {
            // Unlike the ProductInfo constructor, ProductExists catches nothing, so a COM failure
            // escapes Start.
            if(ProductExists(MacDriveUpgradeCode))
            {
                this.MacDrive = new ProductInfo(MacDriveUpgradeCode);
            }
        }

        public ProductInfo MacDrive { get; private set; }

        bool ProductExists(string upgradeCode)
        {
            var msiInstaller = (Installer)Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
            var relatedProducts = msiInstaller.RelatedProducts[upgradeCode];
            return relatedProducts.Count > 0;
        }
    }
}
