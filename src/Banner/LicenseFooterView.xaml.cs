using System.Windows;
using System.Windows.Controls;
using LanvoRo.LemonSqueezy;

namespace LanvoRo.Banner
{
    /// <summary>
    /// UserControl for displaying a license banner with upgrade options.
    /// </summary>
    public partial class LicenseFooterView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the LicenseFooterView class.
        /// </summary>
        public LicenseFooterView()
        {
            InitializeComponent();
            // The banner stays hidden while a license is found or the grace period is still
            // running; it shows only when neither holds.
            if (CheckLocalLicense.CheckLicenseAndLogin() || !BannerGracePeriod.IsGracePeriodExpired() )
            {
                Visibility = Visibility.Collapsed;
            }
            else
            {
                Visibility = Visibility.Visible;
            }    
        }
        
        private void BtnUpgrade_Click(object sender, RoutedEventArgs e)
        {

            LicenseOptionsWindow dialog = new LicenseOptionsWindow
            {
                Owner = Window.GetWindow(this) // Sets dialog to appear above UserControl
            };
            dialog.ShowDialog();
            // The license is checked again after the modal dialog closes, so a key activated from
            // the dialog hides the banner at once.
            if (CheckLocalLicense.CheckLicenseAndLogin())
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
