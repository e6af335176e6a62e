/*
 * Drives a license dialog that checks the server connection, validates the entered key, and lets
 * the user deactivate or reactivate individual machine activations. On load it pings the server
 * and, if that succeeds and a key is already present, runs validation. Validation goes through
 * HandleLicenseActionAsync, which calls ValidateLicenseAsync and ParseResponseAsync and then fills
 * both grids. The activation count is stored in the static _remainingCount. The deactivate and
 * reactivate handlers update the grid rows and the counters in place instead of validating again,
 * so their numbers depend on an earlier successful validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LicenseManagerForRvt.Helpers;
using LanvoRo.Localization;
using LanvoRo.LanvoRoMessageBox;
using Newtonsoft.Json;

namespace LanvoRo.LicenseManager;

public partial class ValidationWd : Window
{
    public ValidationWd()
    {
        InitializeComponent();
        // Must run after InitializeComponent, because the named controls it writes to are only
        // assigned there.
        SetupLanguage();
        Icon = (ImageSource)AppConfig.Instance.IconWindow;
        // A single client is created here and reused for the validate, deactivate and reactivate
        // requests.
        _client = BaseInfo.CreateAuthorizedClient();
        // May be null if the saved file can't be read or parsed; the deactivate handler checks for
        // null before using it.
        _licInfo = ReadLic();
    }

    #region UI Localization

    /// <summary>
    /// Initializes all UI elements with localized text using TranslationManager.
    /// </summary>
    private void SetupLanguage()
    {
        // The second argument of each Translate call is the same text the XAML sets by default.
        Title = TranslationManager.Translate("Title_ValidationWd", "License Validation");
        lblLicenseKey.Content = TranslationManager.Translate("Lbl_LicenseKey", "License Key:");
        txtLicenseKey.ToolTip = TranslationManager.Translate("ToolTip_EnterLicenseKey", "Enter your license key here");
        btnValidate.Content = TranslationManager.Translate("Btn_Validate", "Validate");
        txtStatus.Text = TranslationManager.Translate("Txt_ReadyDot", "Ready.");

        // Group Headers
        gbGeneralInfo.Header = TranslationManager.Translate("GroupBox_GeneralLicenseInfo", "General License Info");
        gbActivation.Header = TranslationManager.Translate("GroupBox_ActivationData", "Activation Data");
        gbLog.Header = TranslationManager.Translate("GroupBox_ServerResponseLog", "Server Response Log (JSON)");

        // Columns
        colProperty.Header = TranslationManager.Translate("Col_Property", "Property");
        colValue.Header = TranslationManager.Translate("Col_Value", "Value");
        colPcId.Header = TranslationManager.Translate("Col_PcId", "PC ID");
        colIpAddress.Header = TranslationManager.Translate("Col_IpAddress", "IP Address");
        colStatus.Header = TranslationManager.Translate("Col_Status", "Status");
        colDeactivate.Header = TranslationManager.Translate("Col_Deactivate", "Deactivate");
        colReactivate.Header = TranslationManager.Translate("Col_Reactivate", "Reactivate");
    }

    #endregion

    #region Variables

    /// <summary>
    /// Used only for the connection ping; all license requests go through _client.
    /// </summary>
    private readonly LicenseApiService _apiService = new LicenseApiService();

    /// <summary>
    /// Static, so the value is shared by every instance of this window and stays set after the
    /// window closes. It is null until the first successful validation. The deactivate and
    /// reactivate handlers only change it when it has a value.
    /// </summary>
    private static int? _remainingCount = null;

    private readonly HttpClient _client;

    /// <summary>
    /// Locally saved license, used to find which activation token belongs to this PC.
    /// </summary>
    private readonly LicenseInfo _licInfo;

    #endregion

    #region Initialization

    /// <summary>
    /// Set to true only after a reactivation succeeds and its row is found in the grid; nothing in
    /// this class sets it back to false.
    /// </summary>
    public bool IsReactivated;

    #endregion

    /// <summary>
    /// Sends the trimmed key, which may be empty at load time, and puts the server's message in the
    /// status line. The raw JSON from the ping is ignored.
    /// </summary>
    private async Task<bool> CheckPing()
    {
        // Show connecting
        txtStatus.Text = TranslationManager.Translate("Msg_Connecting", "Connecting...");
        string activeKey = txtLicenseKey.Text.Trim();
        
        var (success, message, rawJson) = await _apiService.PingAsync(activeKey);
        txtStatus.Text = message;
        return success;
    }

    /// <summary>
    /// Event handler for the window's Loaded event. Performs the connection check and triggers an initial validation if a key exists.
    /// </summary>
    private async void ValidationWd_OnLoaded(object sender, RoutedEventArgs e)
    {
        // If the ping fails, its message stays in the status line and no validation is tried.
        if (!await CheckPing())
            return;

        if (!string.IsNullOrEmpty(txtLicenseKey.Text.Trim()))
        {
            // Calls the click handler directly, without awaiting it, so the first validation runs
            // as if the user had clicked Validate.
            btnValidate_Click(sender, e);
        }
    }

    /// <summary>
    /// Event handler for the main Validate button click. Triggers a license validation request.
    /// </summary>
    private async void btnValidate_Click(object sender, RoutedEventArgs e)
    {
        // Clear previous data
        dgActivationData.ItemsSource = null;

        // The validate lambda ignores the instance argument and sends only the key.
        await HandleLicenseActionAsync(
            "validate",
            (key, instance) => ValidateLicenseAsync(key),
            TranslationManager.Translate("Msg_LicenseActivated", "✅ License activated successfully!"),
            TranslationManager.Translate("Err_ActivationFailedInvalid", "❌ Activation failed or license invalid.")
        );
    }

    /// <summary>
    /// Generic handler for license API calls that updates the UI and status log.
    /// </summary>
    /// <param name="action">The name of the action being performed (for logging/UI).</param>
    /// <param name="apiCall">The asynchronous function to execute.</param>
    /// <param name="successMessage">The message to display on success.</param>
    /// <param name="failureMessage">The default message to display on failure.</param>
    private async Task HandleLicenseActionAsync(
        string action, 
        Func<string, string, Task<(ValidateLicenseInfo, List<ActivationData>, string)>> apiCall, 
        string successMessage, 
        string failureMessage)
    {
        var key = txtLicenseKey.Text.Trim();
        // An empty or whitespace-only key stops here, before any request is made and before the
        // controls are disabled.
        if (string.IsNullOrEmpty(key))
        {
            txtStatus.Text = TranslationManager.Translate("Err_EnterLicenseKey", "⚠️ Please enter a license key.");
            return;
        }

        // The local machine name is passed to apiCall as its second argument.
        string instance = System.Environment.MachineName;

        try
        {
            // Disabling the key box and the Validate button blocks a second request while this one
            // is running. The finally block turns them back on, even after an exception.
            ControlPanel.IsEnabled = false;
            string processingFormat = TranslationManager.Translate("Msg_ProcessingAction", "Processing {0}...");
            txtStatus.Text = string.Format(processingFormat, action);

            // apiCall is expected to return its own errors inside the tuple. The catch below
            // handles anything that is thrown anyway.
            var (license, activationList, json) = await apiCall(key, instance);

            // The log shows whatever text came back: formatted JSON on success, the raw body on
            // failure, or an exception message.
            txtLog.Text = json;

            if (license != null)
            {
                ShowLicenseInfo(license);

                // Nullable arithmetic: with a max of 5 and 3 used, this gives 2. If either count
                // is null, the result is null.
                _remainingCount = (license.TimesActivatedMax - license.TimesActivated);

                dgActivationData.ItemsSource = activationList
                    .OrderByDescending(a =>
                    {
                        // When a date fails to parse, dt stays DateTime.MinValue, so those rows
                        // sort to the bottom. The newest activations come first.
                        DateTime.TryParse(a.created_at, out var dt);
                        return dt;
                    })
                    .ToList();

                txtStatus.Text = successMessage;
            }
            else
            {
                // A null license means failure. The status line shows a server error from the JSON
                // if one can be found, otherwise the default message.
                txtStatus.Text = ExtractErrorMessage(json, failureMessage);
            }
        }
        catch (Exception ex)
        {
            txtStatus.Text = "⚠️ Error: " + ex.Message;
        }
        finally
        {
            ControlPanel.IsEnabled = true;
        }
    }

    /// <summary>
    /// Updates the license information data grid with new license details.
    /// </summary>
    private void ShowLicenseInfo(ValidateLicenseInfo license)
    {
        // These English key strings are not translated, because UpdateTimesActivatedUI looks up
        // the rows by these exact keys. A null count is shown as 0.
        List<KeyValuePair<string, string>> data =
        [
            new("Times Activated", $"{license.TimesActivated ?? 0}"),
            new("Max Activations", $"{license.TimesActivatedMax ?? 0}")
        ];

        dgLicenseInfo.ItemsSource = data;
    }

    /// <summary>
    /// Attempts to extract a specific error message from a JSON response.
    /// </summary>
    private static string ExtractErrorMessage(string json, string defaultMessage)
    {
        try
        {
            var obj = Newtonsoft.Json.Linq.JObject.Parse(json);
            // Both steps use the null-conditional operator, so a JSON body without data or errors
            // falls through to the default message.
            var errors = obj["data"]?["errors"];

            if (errors != null)
            {
                // The keys are checked in this order, and the first one holding a non-empty array
                // wins.
                string[] keysToTry = ["lmfwc_rest_data_error", "lmfwc_rest_license_expired"];

                foreach (var key in keysToTry)
                {
                    var token = errors[key];
                    if (token != null && token.Type == Newtonsoft.Json.Linq.JTokenType.Array && token.HasValues)
                    {
                        // Only the first message in the array is returned. A null first element
                        // falls back to the default message.
                        return (string)token[0] ?? defaultMessage;
                    }
                }
            }
        }
        catch
        {
            // Silently ignore JSON parsing errors
        }
        return defaultMessage;
    }

    #region License

    /// <summary>
    /// Validates the license key by querying the licensing server.
    /// </summary>
    /// <param name="licenseKey">The license key string.</param>
    /// <returns>A tuple containing license info, activation list, and raw JSON log.</returns>
    private async Task<(ValidateLicenseInfo license, List<ActivationData> activationList, string json)> ValidateLicenseAsync(string licenseKey)
    {
        try
        {
            // Unlike the deactivate and reactivate URLs, the key is placed in the path without
            // being escaped.
            var url = $"{BaseInfo.ApiBaseUrl}/licenses/validate/{licenseKey}";
            var response = await _client.GetAsync(url);
            return await ParseResponseAsync(response);
        }
        catch (Exception ex)
        {
            // Network failures become a null license with an empty list and the exception text as
            // the log, which matches the failure shape of ParseResponseAsync.
            return (null, new List<ActivationData>(), ex.Message);
        }
    }

    /// <summary>
    /// Parses the JSON response from the licensing server into structured C# objects.
    /// </summary>
    private static async Task<(ValidateLicenseInfo, List<ActivationData>, string)> ParseResponseAsync(HttpResponseMessage response)
    {
        var content = await response.Content.ReadAsStringAsync();

        // For non-success HTTP statuses, the body is returned as-is so the caller can search it
        // for server error messages.
        if (!response.IsSuccessStatusCode)
            return (null, new List<ActivationData>(), content);

        try
        {
            var json = Newtonsoft.Json.Linq.JObject.Parse(content);

            // A missing, false or null success field skips to the final return, which treats the
            // body as a failure.
            if ((bool?)json["success"] == true)
            {
                var data = json["data"];
                if (data == null)
                    return (null, new List<ActivationData>(), content);

                // GetInt returns null for missing or non-integer fields, and ShowLicenseInfo later
                // shows those as 0.
                var license = new ValidateLicenseInfo
                {
                    TimesActivated = GetInt(data, "timesActivated"),
                    TimesActivatedMax = GetInt(data, "timesActivatedMax")
                };

                var activationList = new List<ActivationData>();

                var arr = data["activationData"];
                if (arr != null && arr.Type == Newtonsoft.Json.Linq.JTokenType.Array)
                {
                    foreach (var item in arr)
                    {
                        // Missing numeric fields become 0, and token, ip_address and created_at
                        // become empty strings. The other strings may remain null.
                        activationList.Add(new ActivationData
                        {
                            id = (int?)item["id"] ?? 0,
                            token = (string)item["token"] ?? "",
                            license_id = (int?)item["license_id"] ?? 0,
                            label = (string)item["label"],
                            source = (int?)item["source"] ?? 0,
                            ip_address = (string)item["ip_address"] ?? "",
                            user_agent = (string)item["user_agent"],
                            meta_data = (string)item["meta_data"],
                            created_at = (string)item["created_at"] ?? "",
                            updated_at = (string)item["updated_at"],
                            deactivated_at = (string)item["deactivated_at"]
                        });
                    }
                }
                // Only this success path sends the JSON through BaseInfo.FormatJson before it is
                // logged.
                return (license, activationList, BaseInfo.FormatJson(content));
            }
        }
        catch (Exception ex)
        {
            return (null, new List<ActivationData>(), "JSON parse error: " + ex.Message);
        }

        return (null, new List<ActivationData>(), content);
    }
    #endregion License

    /// <summary>
    /// Event handler for deactivating a specific license activation (token).
    /// </summary>
    private async void DeactivateButton_Click(object sender, RoutedEventArgs e)
    {
        // The row's token comes from the button's Tag, which is bound to the activation's token in
        // the XAML template.
        if (sender is Button btn && btn.Tag is string token)
        {
            // An activation whose token matches the one in the locally saved license belongs to
            // this PC, and it can't be deactivated from here.
            if (_licInfo != null && token.Equals(_licInfo.activationData.token))
            {
                MyMsgBox.Show(TranslationManager.Translate("Err_CannotDeactivateSamePc", "You can’t deactivate the license directly on this PC. Deactivation is only possible on the other PC when you are transferring the license."), TranslationManager.Translate("Title_NoSamePc", "NO SAME PC..."), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var result = MyMsgBox.Show(TranslationManager.Translate("Msg_ConfirmDeactivate", "Do you want to deactivate the license on the selected machine?"), TranslationManager.Translate("Title_Deactivating", "DEACTIVATING..."), MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            // The dialog offers OK and Cancel, and only Cancel stops the request.
            if (result == MessageBoxResult.Cancel)
                return;

            var licenseKey = txtLicenseKey.Text.Trim();
            // The key and token are escaped because both are inserted into the URL path and query
            // string.
            var url = $"{BaseInfo.ApiBaseUrl}/licenses/deactivate/{Uri.EscapeDataString(licenseKey)}?token={Uri.EscapeDataString(token)}";

            try
            {
                txtStatus.Text = TranslationManager.Translate("Msg_DeactivatingStatus", "🔄 Deactivating...");
                var response = await _client.GetAsync(url);
                var responseText = await response.Content.ReadAsStringAsync();
                txtLog.Text = responseText;

                if (response.IsSuccessStatusCode)
                {
                    txtStatus.Text = TranslationManager.Translate("Msg_DeactivatedStatus", "✅ Deactivated!");

                    // Directly update the ActivationData object
                    if (dgActivationData.ItemsSource is List<ActivationData> currentList)
                    {
                        var itemToUpdate = currentList.FirstOrDefault(x => x.token == token);
                        if (itemToUpdate != null)
                        {
                            // The row is changed in place with a local timestamp, which then
                            // appears in the Status column because that column is bound to
                            // deactivated_at.
                            itemToUpdate.deactivated_at = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); // Mark it as deactivated
                            // Each deactivation frees one slot, so 0 remaining becomes 1.
                            if (_remainingCount.HasValue) _remainingCount++;
                            dgActivationData.Items.Refresh();
                            // Items.Refresh is needed because the object was changed in place and
                            // the list itself is the same. The info grid's count goes down by one
                            // to match.
                            UpdateTimesActivatedUI(-1);
                        }
                    }
                }
                else
                {
                    // The token is included in the fallback message so the user can tell which row
                    // failed.
                    txtStatus.Text = ExtractErrorMessage(responseText, $"❌ Failed to deactivate token {token}.");
                }
            }
            catch (Exception ex)
            {
                txtStatus.Text = "⚠️ Error: " + ex.Message;
            }
        }
    }

    /// <summary>
    /// Event handler for reactivating an inactive license activation (token).
    /// </summary>
    private async void ReactivateButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button btn && btn.Tag is string token)
        {
            // When the count is null, meaning no validation has run yet, this check does not block
            // the request.
            if (_remainingCount == 0)
            {
                MyMsgBox.Show(TranslationManager.Translate("Err_MaxActivationsReached", "Your license has reach maximum number of activations, please deactivate another license first."), TranslationManager.Translate("Title_NoMore", "NO MORE..."), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var result = MyMsgBox.Show(TranslationManager.Translate("Msg_ConfirmReactivate", "Do you want to reactivate the license on the selected machine?"), TranslationManager.Translate("Title_Reactivating", "REACTIVATING..."), MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Cancel)
                return;

            var licenseKey = txtLicenseKey.Text.Trim();
            // This key check comes after the confirmation dialog, so the user confirms before an
            // empty key is reported.
            if (string.IsNullOrEmpty(licenseKey))
            {
                txtStatus.Text = TranslationManager.Translate("Err_EnterLicenseKey", "⚠️ Please enter a license key.");
                return;
            }

            var url = $"{BaseInfo.ApiBaseUrl}/licenses/activate/{Uri.EscapeDataString(licenseKey)}?token={Uri.EscapeDataString(token)}";

            try
            {
                txtStatus.Text = "🔄 Reactivating...";
                var response = await _client.GetAsync(url);
                var responseText = await response.Content.ReadAsStringAsync();
                txtLog.Text = responseText;

                if (response.IsSuccessStatusCode)
                {
                    txtStatus.Text = "✅ Reactivated!";

                    // Directly update the ActivationData object
                    if (dgActivationData.ItemsSource is List<ActivationData> currentList)
                    {
                        var itemToUpdate = currentList.FirstOrDefault(x => x.token == token);
                        if (itemToUpdate != null)
                        {
                            itemToUpdate.deactivated_at = null; // Mark it as activated
                            // Reverses the deactivation bookkeeping: 1 remaining becomes 0, and
                            // any later reactivation is blocked by the check above.
                            if (_remainingCount.HasValue) _remainingCount--;
                            dgActivationData.Items.Refresh();
                            UpdateTimesActivatedUI(1);
                            // Only set when both the request and the local row update succeed.
                            IsReactivated = true;
                        }
                    }
                }
                else
                {
                    txtStatus.Text = ExtractErrorMessage(responseText, "❌ Failed to refresh license info.");
                }
            }
            catch (Exception ex)
            {
                txtStatus.Text = "⚠️ Error: " + ex.Message;
            }
        }
    }

    /// <summary>
    /// Reads and decrypts the saved license file.
    /// </summary>
    /// <returns>The LicenseInfo object, or null if reading fails.</returns>
    private LicenseInfo ReadLic()
    {
        try
        {
            // The file path comes from the shared AppConfig, and any decryption or deserialization
            // error results in null.
            var jsonString = EncryptHelper.DecryptFileToString(AppConfig.Instance.Paths.DonateFilePath);
            return JsonConvert.DeserializeObject<LicenseInfo>(jsonString);
        }
        catch (Exception) { return null; }
    }

    /// <summary>
    /// Updates the activation count displayed in the UI.
    /// </summary>
    /// <param name="changeValue">The change in activations (-1 for deactivation, 1 for reactivation).</param>
    private void UpdateTimesActivatedUI(int changeValue)
    {
        // Only works after ShowLicenseInfo has set the list. Before that, the type check fails and
        // nothing changes.
        if (dgLicenseInfo.ItemsSource is List<KeyValuePair<string, string>> licenseValues)
        {
            var timesActivatedItem = licenseValues.FirstOrDefault(x => x.Key == "Times Activated");
            var maxActivationsItem = licenseValues.FirstOrDefault(x => x.Key == "Max Activations");

            // FirstOrDefault on KeyValuePair returns a default pair whose Key is null, so the
            // null-Key check means the row was not found. For example, "3" with changeValue -1
            // becomes "2".
            if (timesActivatedItem.Key != null && int.TryParse(timesActivatedItem.Value, out int currentActivated))
            {
                // A new list is assigned because the existing pair can't be changed. Clearing
                // first makes the grid bind again to the new list.
                dgLicenseInfo.ItemsSource = null; // Temporarily clear to force UI to refresh
                dgLicenseInfo.ItemsSource = new List<KeyValuePair<string, string>>
                {
                    new("Times Activated", $"{currentActivated + changeValue}"),
                    maxActivationsItem
                };
            }
        }
    }

    // Helper to get nullable int safely
    private static int? GetInt(Newtonsoft.Json.Linq.JToken tok, string name)
    {
        var v = tok[name];
        // Only true JSON integers are converted, so a string such as "3" or a float returns null,
        // as a missing field does.
        return v is { Type: Newtonsoft.Json.Linq.JTokenType.Integer } ? (int)v : (int?)null;
    }
}
