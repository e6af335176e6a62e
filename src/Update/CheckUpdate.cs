using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using LanvoRo.LanvoRoMessageBox;
using Newtonsoft.Json.Linq;

namespace LanvoRo.Update
{
    /// <summary>
    /// Compares this add-in's version with the newest one listed in the version document and offers
    /// to open the app page when a newer one exists.
    /// </summary>
    public class CheckUpdate
    {
        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public void CheckUpdateMt(string appId, string versionWeb, string currentVersion, string appWeb)
        {
            // Network and parse errors only go to Debug; the check is skipped.
            try
            {
                var newest = ReadVersionDocument(versionWeb)[appId]?.ToString();
                if (!Version.TryParse(newest, out var newestVersion) ||
                    !Version.TryParse(currentVersion, out var current) ||
                    newestVersion <= current) return;

                if (AskToOpenAppWeb(newest))
                    Process.Start(new ProcessStartInfo { FileName = appWeb, UseShellExecute = true });
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[LanvoRo Update]: {e.Message}");
            }
        }

        /// <summary>
        /// Reads the version document (a JSON object: appId -> newest version, "Adsense" -> ad page).
        /// Throws on network errors, non-success statuses and invalid JSON.
        /// </summary>
        internal static JObject ReadVersionDocument(string versionWeb)
        {
            // Task.Run keeps the blocking wait off any UI synchronization context.
            var json = Task.Run(() => HttpClient.GetStringAsync(versionWeb)).GetAwaiter().GetResult();
            return JObject.Parse(json);
        }

        // The only WPF call of this class, kept apart so CheckUpdateMt runs without WPF.
        private static bool AskToOpenAppWeb(string newest)
        {
            var result = MyMsgBox.Show(
                $"A new version ({newest}) is available. Open the download page?",
                "LanvoRo Update", MessageBoxButton.YesNo, MessageBoxImage.Information);
            return result == MessageBoxResult.Yes;
        }
    }
}
