using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;
using LanvoRo.LemonSqueezy;

namespace LanvoRo.Banner
{
    /// <summary>
    /// Window for displaying license options and upgrade buttons.
    /// </summary>
    public partial class LicenseOptionsWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the LicenseOptionsWindow class.
        /// </summary>
        public LicenseOptionsWindow()
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
        }

        private void BtnGetKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute is required so the URL opens in the default browser rather than
                // being run as an executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://store.example/checkout/buy/YOUR_PRODUCT_ID?media=0",
                    UseShellExecute = true
                });
                // This window closes first, then the window that opened these options, so each
                // one's dialog ends; both go away once the browser starts.
                Window owner = Owner;
                Close();
                owner?.Close();
            }
            catch (Exception)
            {
                MessageBox.Show(
                    "Unable to open the web browser. Please visit our website manually to get a key.",
                    "Connection Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void BtnHaveKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The license manager is shown modeless, so this window and its owner close right
                // after it appears.
                LicenseManagerLs licenseManager = new LicenseManagerLs();
                licenseManager.Show();
                Window owner = Owner;
                Close();
                owner?.Close();
            }
            catch (Exception)
            {
                MessageBox.Show(
                    "An unexpected error occurred. Please try again.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
    }
}
