/*
 * Lets the user activate a pass key on this machine or release it, using licence routes under
 * ServerUrl. The constructor fills the key box and status line from the saved pass file. Activate
 * posts the key with the machine name; when the answer has activated true, it saves that answer
 * plus the machine name and Windows login to the file CheckLocalLicense reads. Deactivate posts
 * the saved key and instance id, and deletes that file once the answer has deactivated true. Both
 * handlers go through PostAsync and the one static client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvoRo.LemonSqueezy
{
    /// <summary>
    /// Activates a pass key on this machine through the store's licence API and saves the answer,
    /// or frees this machine again. Every result or error is shown in the status line.
    /// </summary>
    public partial class LicenseManagerLs : Window
    {
        /// <summary>
        /// One client shared by every window and click instead of a new one per request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        private static string PassFilePath => AppConfig.Instance.Paths.AccessLicenseLsFilePath;

        public LicenseManagerLs()
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            // Runs after InitializeComponent because it writes into the named text boxes.
            ShowSavedPass();
        }

        private void ShowSavedPass()
        {
            try
            {
                // Load gives null for a missing file and throws for an unreadable one, which the
                // catch below reports.
                var pass = LsSavedPass.Load(PassFilePath);
                if (pass?.LicenseKey == null)
                {
                    TxtStatus.Text = "No pass is activated on this machine.";
                    return;
                }

                TxtLicenseKey.Text = pass.LicenseKey.Key;
                TxtStatus.Text = $"Saved pass status: {pass.LicenseKey.Status}";
            }
            catch (Exception ex)
            {
                TxtStatus.Text = $"The saved pass could not be read: {ex.Message}";
            }
        }

        private async void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            // Trimmed so pasted whitespace is not sent; an empty key stops before any request is
            // made.
            var key = TxtLicenseKey.Text.Trim();
            if (key.Length == 0)
            {
                TxtStatus.Text = "Please enter a license key.";
                return;
            }

            try
            {
                TxtStatus.Text = "Activating...";
                var body = await PostAsync("/v1/licenses/activate", new Dictionary<string, string>
                {
                    { "license_key", key },
                    { "instance_name", Environment.MachineName }
                });
                // Parsed as a loose object first, because a refusal answer need not fit
                // LsSavedPass.
                var answer = JObject.Parse(body);
                // Only an explicit true counts; a missing or null activated field goes to the
                // failure branch.
                if (answer.Value<bool?>("activated") == true)
                {
                    var pass = JsonConvert.DeserializeObject<LsSavedPass>(body);
                    // Stored so that CheckLocalLicense accepts this pass only on this machine
                    // under this login.
                    pass.MachineName = Environment.MachineName;
                    pass.WindowsLogin = Environment.UserName;
                    pass.Save(PassFilePath);
                    TxtStatus.Text = "The pass is activated on this machine.";
                }
                else
                {
                    // The answer may have no error field, so a fallback reason is shown.
                    TxtStatus.Text = $"Activation failed: {answer.Value<string>("error") ?? "no reason given."}";
                }
            }
            catch (Exception ex)
            {
                // Catches network failures, a body that is not JSON, and errors while saving the
                // file.
                TxtStatus.Text = $"Activation failed: {ex.Message}";
            }
        }

        private async void BtnDeactivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pass = LsSavedPass.Load(PassFilePath);
                // The deactivate route needs the instance id, so a pass without one is treated as
                // no pass.
                if (pass?.LicenseKey == null || pass.Instance == null)
                {
                    TxtStatus.Text = "No pass is activated on this machine.";
                    return;
                }

                TxtStatus.Text = "Deactivating...";
                var body = await PostAsync("/v1/licenses/deactivate", new Dictionary<string, string>
                {
                    { "license_key", pass.LicenseKey.Key },
                    { "instance_id", pass.Instance.Id }
                });
                var answer = JObject.Parse(body);
                if (answer.Value<bool?>("deactivated") == true)
                {
                    // The file is deleted only after the server confirms, so a failed call leaves
                    // the local pass in place.
                    File.Delete(PassFilePath);
                    TxtStatus.Text = "The pass is deactivated on this machine.";
                }
                else
                {
                    TxtStatus.Text = $"Deactivation failed: {answer.Value<string>("error") ?? "no reason given."}";
                }
            }
            catch (Exception ex)
            {
                TxtStatus.Text = $"Deactivation failed: {ex.Message}";
            }
        }

        /// <summary>
        /// Posts the form to the store's licence API and returns the answer body whatever the
        /// status code, since a refusal carries its reason in the JSON.
        /// </summary>
        private static async Task<string> PostAsync(string route, Dictionary<string, string> form)
        {
            // ServerUrl reads the environment variable again on each call.
            using var request = new HttpRequestMessage(HttpMethod.Post, AppConfig.ServerUrl + route)
            {
                Content = new FormUrlEncodedContent(form)
            };
            // Asks for a JSON answer, which both handlers parse.
            request.Headers.Accept.ParseAdd("application/json");
            using var response = await Client.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }
    }
}
