/*
 * Runs the About dialog, which also activates and shows a donation licence. On opening it reads
 * the encrypted licence file and starts a licence check that rereads the file when it finishes.
 * Activation pings the server with the key, calls the activate API with the machine name, fills
 * two grids with the returned licence and writes it encrypted to the licence file; server error
 * messages are pulled from the response JSON. AboutWindowCmd is the Revit command that opens the
 * dialog over Revit's main window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Autodesk.Revit.Attributes;
using LanvoRo.Localization;
using LanvoRo.LanvoRoMessageBox;
using LicenseManagerForRvt.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Environment = System.Environment;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Window = System.Windows.Window;
using Color = System.Windows.Media.Color;

namespace LanvoRo.LicenseManager
{
    public partial class AboutWindow : Window
    {
        private readonly LicenseApiService _apiService = new LicenseApiService();
        /// <summary>
        /// This field is static, so it survives across window instances.
        /// </summary>
        private static string _licenseKey;

        public AboutWindow()
        {
            InitializeComponent();

            // This call is not awaited. It runs to its first await and the constructor carries on,
            // and its tail rereads the file later, possibly after the synchronous read below.
            CheckLicBg();
            Icon = AppConfig.Instance.IconWindow;
            SetupLanguage();

            // Đọc Lisence nếu đã nâng cấp Premium
            if (ReadDonateLic())
            {
                // Only a valid licence opens the panels here. ReadDonateLic opens them itself for
                // an invalid licence that still has data.
                borderStatus.Visibility = LicenseInfoPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Setup language for all UI elements
        /// </summary>
        private void SetupLanguage()
        {
            // Title
            Title = TranslationManager.Translate("About_Title", "LanvoRo ♥ U");

            // Main content
            TxtDevelopedBy.Text = TranslationManager.Translate("About_DevelopedBy", "Developed by LANVORO");
            TxtDescription.Text = TranslationManager.Translate("About_Description", "Simplify basic Revit workflows");
            BtnContactSupport.Content = TranslationManager.Translate("About_ContactSupport", "Contact Support");

            // Donate button
            BtnDonate.Content = TranslationManager.Translate("About_Donate", "♥ Donate");
            BtnDonate.ToolTip = TranslationManager.Translate("About_DonateTip", "Support the developer - Get a code!");

            // License section
            TxtEnterCode.Text = TranslationManager.Translate("About_EnterCode", "Enter your donation code:");
            btnActivate.Content = TranslationManager.Translate("About_Activate", "Activate");
            txtStatus.Text = TranslationManager.Translate("About_Ready", "Ready");

            // Manage button
            btnManage.Content = TranslationManager.Translate("About_ManageLicense", "🔧 Manage Your Licenses");

            // GroupBox headers
            GbPcId.Header = TranslationManager.Translate("About_PCID", "PC ID");
            GbVersionDetails.Header = TranslationManager.Translate("About_VersionDetails", "Version Details");

            // Context menu
            MenuCopy.Header = TranslationManager.Translate("About_Copy", "Copy");

            // Footer
            TxtLicenseDesc.Text = TranslationManager.Translate("About_LicenseDesc", "License: This software is provided free of charge for personal and commercial use");
            TxtMaintenanceDesc.Text = TranslationManager.Translate("About_MaintenanceDesc", "Maintenance: Donations are welcomed to help sustain the project and disable automatic website redirects for advertisements.");
            TxtCopyright.Text = TranslationManager.Translate("About_Copyright", "© LanvoRo - Alex Carter. Developing free tools for the community.");
        }

        /// <summary>
        /// Awaits the helper's check, then rereads the file so the status and grids show the
        /// result. The green colour is a default that ReadDonateLic turns red when no licence can
        /// be read.
        /// </summary>
        private async Task CheckLicBg()
        {
            await ReadLicHelper.CheckDonateLicAsync();
            txtStatus.Foreground = new SolidColorBrush(Colors.ForestGreen);
            if (ReadDonateLic()) return;
        }

        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            borderStatus.Visibility = Visibility.Visible;

            var button = sender as Button;
            // Blank or whitespace-only input stops here with a warning and never reaches the
            // server.
            var key = txtLicenseKey.Text.Trim();

            if (string.IsNullOrEmpty(key))
            {
                txtStatus.Text = "⚠️ Please enter a license key.";
                return;
            }

            txtStatus.Text = "Connecting...";

            // Test connectivity first
            var (isConnected, errorMessage, details) = await _apiService.PingAsync(key);

            // A failed ping shows its error in red and skips activation. On success the text turns
            // blue for the activation step.
            if (!isConnected)
            {
                txtStatus.Text = errorMessage;
                txtStatus.Foreground = new SolidColorBrush(Colors.Red);
                return;
            }

            txtStatus.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007ACC"));
            // Now proceed with activation...
            await HandleLicenseActionAsync(button, key, "activate",
                _apiService.ActivateLicenseAsync,
                "✅ License activated successfully!",
                "❌ Activation failed or license invalid.");


            // Relies on the server's wording reaching txtStatus through ExtractErrorMessage. When
            // the phrase appears, the user can open the Manage window to free an activation on
            // another machine.
            if (txtStatus.Text.Contains("reached maximum activation count"))
            {
                var dResult = MyMsgBox.Show(
                    $"{txtStatus.Text}" +
                    $"\n-----" +
                    $"\nDo you want to deactivate your license on another machine so you can activate it on this PC?",
                    "Reached maximum activation count",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation);
                if (dResult == MessageBoxResult.Yes)
                {
                    BtnManage_Click(sender, e);
                }
            }

            // This runs whatever the outcome, so the licence panel appears even after a failed
            // activation, showing any data loaded earlier.
            LicenseInfoPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// apiCall receives the key and this PC's machine name. It returns a parsed licence, or a
        /// null licence together with the raw response JSON.
        /// </summary>
        private async Task HandleLicenseActionAsync(
    Button button,
    string key,
    string action,
    Func<string, string, Task<(LicenseInfo, string)>> apiCall,
    string successMessage,
    string failureMessage)
        {
            // 1. Lấy tên PC
            var instance = Environment.MachineName;

            try
            {
                txtStatus.Text = $"Processing {action}...";

                // 2. Kích hoạt qua API
                var (license, json) = await apiCall(key, instance);

                // ShowLicenseInfo rewrites updatedAt and expiresAt on this object, so the file
                // written below holds the derived values. If it throws, both the success text and
                // the file write are skipped.
                if (license != null)
                {
                    // Cập nhật UI trước
                    ShowLicenseInfo(license);
                    txtStatus.Text = successMessage;

                    // 3. Lưu license đã mã hóa vào file
                    string licPath = AppConfig.Instance.Paths.DonateFilePath;
                    string serializeObject = JsonConvert.SerializeObject(license, Formatting.Indented);
                    string contentToWrite = EncryptHelper.EncryptString(serializeObject);

                    // Overwrites any earlier licence file in UTF-8. The status keeps the caller's
                    // blue colour.
                    using (var writer = new StreamWriter(licPath, false, Encoding.UTF8))
                    {
                        await writer.WriteAsync(contentToWrite);
                    }
                }
                else
                {
                    // Lỗi từ Server trả về
                    txtStatus.Text = ExtractErrorMessage(json, failureMessage);
                    txtStatus.Foreground = new SolidColorBrush(Colors.Red);
                }
            }
            catch (Exception ex)
            {
                // Lỗi mạng, Timeout, hoặc lỗi Code runtime
                txtStatus.Foreground = new SolidColorBrush(Colors.Red);
                // Network errors, timeouts, unparsable licence dates and file errors all end here
                // with the exception message.
                txtStatus.Text = $"⚠️ Error: {ex.Message}";
            }
        }

        /// <summary>
        /// There are three outcomes. A valid licence gives green text showing errPath, filled grids
        /// and true. An invalid licence that still has data shows the panels and grids, leaves the
        /// status text alone and returns false. No licence gives errPath in red and false.
        /// </summary>
        private bool ReadDonateLic()
        {
            var (liceEval, liceInfo) = ReadLicHelper.ReadLanvoRoLic(AppConfig.Instance.Paths.DonateFilePath, out var errPath);

            if (!liceEval)
            {
                if (liceInfo != null)
                {
                    borderStatus.Visibility = LicenseInfoPanel.Visibility = Visibility.Visible;
                    ShowLicenseInfo(liceInfo);
                    return false;
                }

                txtStatus.Text = errPath;
                txtStatus.Foreground = new SolidColorBrush(Colors.Red);
                return false;
            }

            txtStatus.Foreground = new SolidColorBrush(Colors.ForestGreen);
            ShowLicenseInfo(liceInfo);
            txtStatus.Text = errPath;
            return true;
        }

        // Bóc tách thông báo lỗi từ JSON trả về bằng Newtonsoft.Json
        private static string ExtractErrorMessage(string json, string defaultMessage)
        {
            // Example: {"data":{"errors":{"lmfwc_rest_license_expired":["Expired"]}}} returns
            // Expired. The keys are tried in order and the first non-empty array wins. Missing
            // nodes, invalid or null JSON, or a null first element give defaultMessage.
            try
            {
                var root = JObject.Parse(json);
                var errors = root["data"]?["errors"];

                if (errors == null) return defaultMessage;

                // Ưu tiên lấy message từ danh sách lỗi theo thứ tự công tắc
                string[] errorKeys = { "lmfwc_rest_data_error", "lmfwc_rest_license_expired" };

                foreach (var key in errorKeys)
                {
                    var errorNode = errors[key];
                    if (errorNode != null && errorNode.Type == JTokenType.Array && errorNode.HasValues)
                    {
                        return (string)errorNode[0] ?? defaultMessage;
                    }
                }
            }
            catch
            {
                // Bỏ qua lỗi parse rác
            }

            return defaultMessage;
        }

        private void ShowLicenseInfo(LicenseInfo license)
        {
            // 1. Bắt đầu tính toán Ngày và Logic kinh doanh trên class License gốc
            var createdDate = DateTime.Parse(license.createdAt);
            // createdAt must parse as a date, or the whole call throws. updatedAt is replaced by
            // that date in yyyy-MM-dd form.
            license.updatedAt = createdDate.ToString("yyyy-MM-dd");

            // A missing expiry is derived here. validFor 365 gives the creation date plus 365
            // days, and blank or 0 gives ♾. validFor must be a whole number, or int.Parse throws.
            if (string.IsNullOrEmpty(license.expiresAt))
            {
                var yearInvalid = license.validFor?.ToString();
                if (!string.IsNullOrWhiteSpace(yearInvalid) && int.Parse(yearInvalid!) != 0)
                {
                    license.expiresAt = createdDate.AddDays(double.Parse(yearInvalid)).ToString("yyyy-MM-dd");
                }
                else
                {
                    license.expiresAt = "♾";
                }
            }

            // 2. Map class license gốc sang Dictionary 
            // Key: UI Name | Value: DataType Value
            List<KeyValuePair<string, string>> licenseData = new List<KeyValuePair<string, string>>
            {
                // phai cách tay nếu giá trị null và :T -> tranh lỗi
                new KeyValuePair<string, string>("ID", license.id.ToString()),
                new KeyValuePair<string, string>("Order ID", license.orderId?.ToString() ?? ""),
                new KeyValuePair<string, string>("Product ID", license.productId.ToString() ?? ""),
                new KeyValuePair<string, string>("User ID", license.userId?.ToString() ?? ""),
                new KeyValuePair<string, string>("License Key", license.licenseKey),
                new KeyValuePair<string, string>("Update At (UTC)", license.updatedAt),
                new KeyValuePair<string, string>("Expires At (UTC)", license.expiresAt)
            };

            // 2. Gán trực tiếp vào WPF hiện đại - không cần tạm data table gì nữa!
            dgLicenseInfo.ItemsSource = licenseData;

            // 3. Setup Activation Data Grid
            // id in case license type is Subscription
            var activationDatas = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("ID", license.activationData.id.ToString())
            };
            dgActivationData.ItemsSource = activationDatas;

            // Remembered so BtnManage_Click can prefill the Manage window with the key shown last.
            _licenseKey = license.licenseKey;
        }

        /// <summary>
        /// Opens the donate page
        /// </summary>
        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(AppConfig.Instance.DonateWeb);
        }

        private void BtnManage_Click(object sender, RoutedEventArgs e)
        {
            var validationWd = new ValidationWd();
            validationWd.Owner = this;

            // Prefers the last licence key shown over whatever is typed in the box.
            if (string.IsNullOrEmpty(_licenseKey))
            {
                validationWd.txtLicenseKey.Text = txtLicenseKey.Text;
            }
            else
            {
                validationWd.txtLicenseKey.Text = _licenseKey;
            }

            validationWd.ShowDialog();
            // Rerun after the modal Manage window closes, without awaiting, so changes made there
            // appear once the check finishes.
            CheckLicBg();
        }

        /// <summary>
        /// Sao chép thông tin ra cliboard
        /// </summary>

        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Copies the selected cells. With cell selection and the right-click handler below,
            // that is the cell under the mouse.
            ApplicationCommands.Copy.Execute(null, dgLicenseInfo);
        }

        private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tìm ô (Cell) mà chuột vừa click vào trong cấu trúc cây của Visual
            var dep = (DependencyObject)e.OriginalSource;
            // Climbs from the clicked visual element up to its DataGridCell. A click outside any
            // cell finds none and leaves the selection unchanged.
            while (dep != null && !(dep is DataGridCell))
            {
                dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
            }

            // Nếu click đúng vào ô dữ liệu, ép nó phải được Focus và Select ngay lập tức
            if (dep is DataGridCell cell)
            {
                cell.Focus();
                cell.IsSelected = true;
            }
        }

        /// <summary>
        /// Handles contact link click
        /// </summary>
        private void BtnContact_OnClick(object sender, RoutedEventArgs e)
        {
            // UseShellExecute is needed on .NET to open a URL in the default browser instead of
            // starting it as a program.
            var psi = new ProcessStartInfo
            {
                FileName = "https://support.example/contact/",
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        /// <summary>
        /// Handles hyperlink navigation
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            OpenUrl(e.Uri.AbsoluteUri);
            // Marking the event handled stops the Hyperlink from attempting its own navigation as
            // well.
            e.Handled = true;
        }

        /// <summary>
        /// Opens a URL in the default browser
        /// </summary>
        private void OpenUrl(string url)
        {
            // A failure to start the browser is shown in a message box instead of escaping the
            // click handler.
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                };
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                MyMsgBox.Show($"Could not open browser: {ex.Message}", "LanvoRo");
            }
        }
    }

    /// <summary>
    /// External command to show the About Window
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AboutWindowCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDoc = commandData.Application;
            var handle = uiDoc.MainWindowHandle;
            var win = new AboutWindow();
            // Making Revit's main window the WPF owner lets CenterOwner centre the dialog on Revit
            // and keeps it above Revit while modal. The command always reports success.
            var helper = new System.Windows.Interop.WindowInteropHelper(win) { Owner = handle };
            win.ShowDialog();

            return Result.Succeeded;
        }
    }
}
