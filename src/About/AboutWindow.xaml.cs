/*
 * Drives the about dialog: the constructor loads the window icon from the shared config and fills
 * the texts through TranslationManager, each with an English fallback. The click handlers pass web
 * links to the shell so the default browser opens them. OpenUrl catches launch failures and
 * reports them in a message box. The activate button replaces this dialog with the license
 * manager.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using LanvoRo.Config;
using LanvoRo.LemonSqueezy;
using LanvoRo.Localization;
using LanvoRo.LanvoRoMessageBox;

namespace LanvoRo.About
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            SetupLanguage();
        }

        private void SetupLanguage()
        {
            Title = TranslationManager.Translate("About_Title", "LanvoRo ♥ U");
            TxtDevelopedBy.Text = TranslationManager.Translate("About_DevelopedBy", "Developed by LANVORO");
            TxtDescription.Text = TranslationManager.Translate("About_Description", "Simplify basic Revit workflows");
            BtnContactSupport.Content = TranslationManager.Translate("About_ContactSupport", "Contact Support");
            TxtLicenseDesc.Text = TranslationManager.Translate("About_LicenseDesc", "This software is provided free of charge for personal and commercial use");
        }

        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(AppConfig.Instance.DonateWeb);
        }

        private void BtnContact_OnClick(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets Windows choose the default browser for the link; without it
            // Process.Start would try to run the URL as an executable.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://support.example/contact/",
                UseShellExecute = true
            });
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            OpenUrl(e.Uri.AbsoluteUri);
            // Marking the event handled stops it from routing further once the browser has been
            // asked to open the link.
            e.Handled = true;
        }

        private void OpenUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MyMsgBox.Show($"Could not open browser: {ex.Message}", "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            // This dialog closes before the license manager appears, and ShowDialog then blocks
            // this handler until that window is dismissed.
            this.Close();

            var licenseWindow = new LicenseManagerLs();
            licenseWindow.ShowDialog();
        }
    }
}
