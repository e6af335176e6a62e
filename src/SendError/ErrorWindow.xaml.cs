using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace LanvoRo.SendError
{
    /// <summary>
    /// Shows the last recorded error (set through the static messages before opening) and writes
    /// its detail to a log file under logPath.
    /// </summary>
    public partial class ErrorWindow : Window
    {
        public static string ErrorMessage;
        public static string ErrorMessageDetail;

        // dllFolder is part of the callers' signature; the window does not need it.
        public ErrorWindow(string appName, string version, string dllFolder, string logPath)
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            TxtApp.Text = $"{appName} {version}";
            TxtMessage.Text = ErrorMessage;
            TxtDetail.Text = ErrorMessageDetail;
            WriteLog(appName, version, logPath);
        }

        private static void WriteLog(string appName, string version, string logPath)
        {
            // A failed write only goes to Debug; the window still shows.
            try
            {
                Directory.CreateDirectory(logPath);
                var file = Path.Combine(logPath, $"Error_{DateTime.Now:yyyyMMdd_HHmmss}.log");
                File.WriteAllText(file, $"{appName} {version}{Environment.NewLine}{ErrorMessageDetail}");
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[LanvoRo Error log]: {e.Message}");
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
