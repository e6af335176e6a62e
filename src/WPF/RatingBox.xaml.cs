/*
 * Shows a rating prompt whose title, message and button texts come from TranslationManager, each
 * with an English fallback, and whose answer is left in the public Vote and Never fields. Both
 * fields start false, and each button sets at most one before closing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using LanvoRo.Localization;

namespace LanvoRo.WPF
{
    /// <summary>
    /// Asks the user to rate the tool. Rate opens the app page and sets Vote, Never sets Never,
    /// Later (or closing the window) sets neither.
    /// </summary>
    public partial class RatingBox : Window
    {
        public bool Vote;
        public bool Never;
        private readonly string _appWeb;

        public RatingBox(string imageFolder, string appWeb)
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            _appWeb = appWeb;

            // A key missing from the language file, or an unreadable file, leaves the English
            // fallback shown.
            Title = TranslationManager.Translate("Rating_Title", "Rate LanvoRo");
            TxtMessage.Text = TranslationManager.Translate("Rating_Message",
                "Do you enjoy this tool? Please take a moment to rate it.");
            BtnRate.Content = TranslationManager.Translate("Rating_Rate", "Rate");
            BtnLater.Content = TranslationManager.Translate("Rating_Later", "Later");
            BtnNever.Content = TranslationManager.Translate("Rating_Never", "Never");

            // The logo shows only when its file is in the image folder.
            var logoPath = Path.Combine(imageFolder, "LanvoRo_Logo_32.png");
            if (File.Exists(logoPath))
            {
                ImgLogo.Source = new BitmapImage(new Uri(logoPath, UriKind.Absolute));
                ImgLogo.Visibility = Visibility.Visible;
            }
        }

        private void BtnRate_Click(object sender, RoutedEventArgs e)
        {
            // A failure to open the page goes only to Debug; Vote is still set and the window
            // still closes.
            try
            {
                Process.Start(new ProcessStartInfo { FileName = _appWeb, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[LanvoRo Rating]: {ex.Message}");
            }

            Vote = true;
            Close();
        }

        private void BtnNever_Click(object sender, RoutedEventArgs e)
        {
            Never = true;
            Close();
        }

        private void BtnLater_Click(object sender, RoutedEventArgs e)
        {
            // Leaves Vote and Never both false, the same outcome as closing the window from its
            // title bar.
            Close();
        }
    }
}
