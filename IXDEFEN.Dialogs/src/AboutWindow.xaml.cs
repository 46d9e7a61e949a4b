using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

using WindowsInstaller;

namespace IXDEFEN.Dialogs
{
    /// <summary>
    /// About box: name and version of the product installed under MsiUpgradeCode, a details text
    /// and a link. The properties are read when the window loads.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            Loaded += (sender, e) =>
            {
                ReadInstalledProduct();
                DataContext = this;
            };
        }

        public string MsiUpgradeCode { get; set; }
        public string DetailsText { get; set; }
        public string LearnMoreUrlText { get; set; }
        public string LearnMoreUrl { get; set; }

        public string ProductName { get; private set; }
        public string ProductVersion { get; private set; }

        /// <summary>
        /// The first product related to the upgrade code; name and version stay empty when the
        /// installer knows none or cannot be reached.
        /// </summary>
        void ReadInstalledProduct()
        {
            try
            {
                var installer = (Installer)Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
                var products = installer.RelatedProducts[MsiUpgradeCode];
                if (products.Count > 0)
                {
                    ProductName = installer.ProductInfo[products[0], "ProductName"];
                    ProductVersion = installer.ProductInfo[products[0], "VersionString"];
                }
            }
            catch
            {
            }
        }

        void LearnMore_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
