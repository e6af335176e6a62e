using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LanvoRo.SendError
{
    /// <summary>
    /// Sends one usage-statistics row to the statistics endpoint (ServerUrl + "/stats").
    /// </summary>
    public class SpreadSheetConnector
    {
        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly string _appName;

        // dllFolder is part of the callers' signature; the row does not need it.
        public SpreadSheetConnector(string appName, string dllFolder)
        {
            _appName = appName;
        }

        /// <summary>
        /// Posts the row as one JSON object and waits for the answer. Failures only go to Debug.
        /// </summary>
        public void SendDataSheet(string userName, string loginUserId, string rvtVersion, string program,
            string features, string reportError, string docPath, int count)
        {
            try
            {
                var json = JsonConvert.SerializeObject(new
                {
                    appName = _appName,
                    userName,
                    loginUserId,
                    rvtVersion,
                    program,
                    features,
                    reportError,
                    docPath,
                    count
                });
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                // Task.Run keeps the blocking wait off any UI synchronization context.
                using (var response = Task.Run(() => HttpClient.PostAsync(AppConfig.ServerUrl + "/stats", content))
                           .GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                        Debug.WriteLine($"[LanvoRo Stats]: HTTP {(int)response.StatusCode}");
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[LanvoRo Stats]: {e.Message}");
            }
        }
    }
}
