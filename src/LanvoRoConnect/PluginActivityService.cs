/*
 * Counts each command run in a per-user JSON file, shows a rating dialog at set counts, and hands
 * a snapshot of user and command data to a background task that sends usage statistics and checks
 * for updates or shows ads. The constructor drives everything in a fixed order: load the saved
 * count and flag, increment, save, maybe prompt, snapshot, then start the background work without
 * waiting for it. The count and the do-not-show flag live in static fields mirrored to the file,
 * so every instance shares them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.Revit.UI;
using LanvoRo.Auth;
using LanvoRo.LicenseManager;
using LanvoRo.SendError;
using LanvoRo.Update;
using LanvoRo.WPF;
using Newtonsoft.Json;

namespace LanvoRo.LanvoRoConnect
{
    public class PluginActivityService : AppConfig
    {
        /// <summary>
        /// ShowError sets this to the full exception text, and the next run copies it into the
        /// analytics payload.
        /// </summary>
        public static string ReportError = "No Error ♥";

        private static int _countLanvoRo;

        // Tối ưu hóa HttpClient: Dùng static readonly để tái sử dụng kết nối mạng, không tạo mới mỗi lần
        private static readonly HttpClient _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(10) // Đặt timeout để tránh chặn luồng vô hạn
        };

        // true if it will never show again, false if it will show rating box again
        private static bool _doNotShowAgain;
        private readonly AuthService _authService;

        public PluginActivityService(UIApplication uiapp, string commandName)
        {
            // Any exception in these steps, from the auth service or the rating dialog included,
            // is only written to Debug and skips the later steps, so no background task starts.
            try
            {
                _authService = new AuthService(uiapp);
                // Loading first lets the file's value override the static field. With no file the
                // in-memory count keeps growing, and an unreadable file resets it to 0. Saving
                // straight after the increment records this run even if a later step throws.
                LoadUsageData();
                _countLanvoRo++;
                SaveUsageData();

                // 1. UI Logic (Cần chạy trên luồng chính của Revit hoặc an toàn dispatcher)
                TryShowRatingBox();

                // 2. Chuẩn bị dữ liệu cho tác vụ nền để tránh exception trên luồng background
                var analyticsPayload = new AnalyticsPayload
                {
                    UserName = AuthService.UserName,
                    LoginUserId = AuthService.LoginUserId,
                    RvtVersion = AuthService.RvtVersion,
                    DocPath = AuthService.DocPath,
                    CommandName = commandName,
                    AppVersion = AssemVersion,
                    AppName = Instance.AppName,
                    ReportError = ReportError,
                    CountLanvoRo = _countLanvoRo
                };

                // 3. Background Tasks
                // Sử dụng Task.Run để đảm bảo không block luồng UI của Revit
                Task.Run(() => ProcessBackgroundTasksAsync(analyticsPayload));
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[LanvoRo Service Error]: {e.Message}");
            }
        }


        /// <summary>
        /// Xử lý các tác vụ mạng không đồng bộ một cách an toàn.
        /// </summary>
        private async Task ProcessBackgroundTasksAsync(AnalyticsPayload data)
        {
            try
            {
                var dataCountLanvoRo = data.CountLanvoRo;

                // Below ten recorded runs nothing is sent. From ten on, every run sends statistics
                // and then checks the version, in that order, so an exception while sending skips
                // the check.
                if (dataCountLanvoRo >= 10)
                {
                    await SendAnalyticsDataAsync(data);
                    await CheckNewVersionAsync(dataCountLanvoRo);
                }
            }
            catch (Exception ex)
            {
                // Log lỗi ngắm bắn trực tiếp vào Debug thay vì Log file to đùng
                Debug.WriteLine($"[LanvoRo Background Error]: {ex}");
            }
        }

        private void TryShowRatingBox()
        {
            // Example, if CountRating were 5 and TanSuatRating 3: the box shows at counts 6, 9, 12
            // and so on, not at 5, and never once the flag is set.
            if (_doNotShowAgain || _countLanvoRo < CountRating || _countLanvoRo % TanSuatRating != 0) return;

            var ratingBox = new RatingBox(Instance.ImageFolder, Instance.AppWeb);
            ratingBox.ShowDialog();

            // Closing the dialog any other way leaves the flag clear, so the prompt returns at the
            // next matching count.
            if (ratingBox.Vote || ratingBox.Never)
            {
                _doNotShowAgain = true;
                SaveUsageData();
            }
        }

        /// <summary>
        /// Gửi dữ liệu phân tích (Sử dụng đối tượng Data thay vì truy cập trực tiếp các Static của AuthService ở Background Thread)
        /// </summary>
        private async Task SendAnalyticsDataAsync(AnalyticsPayload data)
        {
            var spreadsheetService = new SpreadSheetConnector(AppName, DllFolder);
            // SendDataSheet runs synchronously, so the returned task is already complete. The
            // program field reads AppName/ CommandName-AppVersion, e.g. Tab/ Paint-1.0.2.
            spreadsheetService.SendDataSheet(
                data.UserName,
                data.LoginUserId,
                data.RvtVersion,
                data.AppName + "/ " + data.CommandName + "-" + data.AppVersion,
                data.Features,
                data.ReportError,
                data.DocPath,
                data.CountLanvoRo);
            
            await Task.CompletedTask; // Giữ đúng tinh thần chữ ký
        }

        /// <summary>
        /// Kiểm tra phiên bản để hiển thị Adsense nếu cần
        /// </summary>
        private async Task CheckNewVersionAsync(int currentCount)
        {
            // An unreachable VersionWeb skips both the update check and the ad.
            bool isWebAvailable = await IsWebsiteAvailableAsync(Instance.VersionWeb);
            if (!isWebAvailable) return;

            new CheckUpdate().CheckUpdateMt(Instance.AppId, Instance.VersionWeb, AssemVersion, Instance.AppWeb);

            // An ad needs more than CountWeb runs, a count divisible by TanSuatWeb and a failed
            // licence-and-login check. For example, with CountWeb 20 and TanSuatWeb 10, counts 30
            // and 40 qualify but 20 does not.
            if (currentCount > CountWeb && currentCount % TanSuatWeb == 0)
            {
                if (_authService.CheckLicenseAndLogin()) return;
                new Adsense("Adsense", Instance.VersionWeb);
            }
        }

        /// <summary>
        /// Kiểm tra website có hoạt động hay không bằng HttpClient Async và Timeout
        /// </summary>
        private static async Task<bool> IsWebsiteAvailableAsync(string url)
        {
            // The shared client ends a hang after its 10-second timeout. Timeouts, network errors
            // and non-success statuses all give false.
            try
            {
                using (var response = await _httpClient.GetAsync(url))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Lưu thông tin sử dụng vào file (Tối ưu luồng ghi)
        /// </summary>
        private static void SaveUsageData()
        {
            try
            {
                var data = new UsageData { DoNotShowAgain = _doNotShowAgain, CountLanvoRo = _countLanvoRo };
                var jsonString = JsonConvert.SerializeObject(data, Formatting.Indented);
                // The folder is created on first save. Any IO failure is only logged.
                var directoryPath = Path.GetDirectoryName(Instance.Paths.RateUsFilePath);
                if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                File.WriteAllText(Instance.Paths.RateUsFilePath, jsonString);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Nạp dữ liệu sử dụng từ file
        /// </summary>
        private static void LoadUsageData()
        {
            try
            {

                // A missing file, or JSON that deserializes to null, leaves the static values
                // untouched.
                if (!File.Exists(Instance.Paths.RateUsFilePath)) return;
                var jsonString = File.ReadAllText(Instance.Paths.RateUsFilePath);
                var data = JsonConvert.DeserializeObject<UsageData>(jsonString);

                if (data != null)
                {
                    _doNotShowAgain = data.DoNotShowAgain;
                    _countLanvoRo = data.CountLanvoRo;
                }
            }
            catch
            {
                // Mặc định an toàn khi file lỗi hoặc chưa tồn tại
                _doNotShowAgain = false;
                _countLanvoRo = 0;
            }
        }

        // Cấp phát giá trị cho tác vụ ngầm, tránh Thread safety vấn đề
        private class AnalyticsPayload
        {
            public string UserName { get; set; }
            public string LoginUserId { get; set; }
            public string RvtVersion { get; set; }
            public string DocPath { get; set; }
            public string CommandName { get; set; }
            public string AppVersion { get; set; }
            public string AppName { get; set; }
            public string Features { get; set; }
            public string ReportError { get; set; }
            /// <summary>
            /// This holds the count after this run's increment, and it decides whether the
            /// background work runs.
            /// </summary>
            public int CountLanvoRo { get; set; }
        }

        // Lớp nội bộ để Serialize JSON cho tối ưu performance
        private class UsageData
        {
            /// <summary>
            /// These property names are the JSON keys in the usage file. Renaming them makes
            /// existing files load with false and 0.
            /// </summary>
            public bool DoNotShowAgain { get; set; }
            public int CountLanvoRo { get; set; }
        }
    }
}
