using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LanvoRo.LemonSqueezy
{
    /// <summary>
    /// Records one usage session (app, category, user, host version, start and end) and sends it at
    /// shutdown to the telemetry endpoint (ServerUrl + "/telemetry"), together with the sessions an
    /// earlier failed send left in the cache file.
    /// </summary>
    public static class LanvoRoTelemetry
    {
        private static readonly HttpClient HttpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private static string _app;
        private static string _category;
        private static string _user;
        private static string _hostVersion;
        private static DateTime _start = DateTime.UtcNow;
        private static List<TelemetryRecord> _pending = new List<TelemetryRecord>();

        // A JSON array of TelemetryRecord, written only when a send fails.
        private static string CacheFilePath =>
            Path.Combine(AppConfig.Instance.Paths.AppFolderPath, "telemetry_cache.json");

        public static void Configure(string appName, string category)
        {
            _app = appName;
            _category = category;
            _start = DateTime.UtcNow;
        }

        /// <summary>
        /// Replaces the pending list with the records in the cache file; a missing or unreadable
        /// file leaves it empty.
        /// </summary>
        public static void InitializeCache()
        {
            _pending = new List<TelemetryRecord>();
            try
            {
                if (!File.Exists(CacheFilePath)) return;
                _pending = JsonConvert.DeserializeObject<List<TelemetryRecord>>(File.ReadAllText(CacheFilePath))
                           ?? new List<TelemetryRecord>();
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[LanvoRo Telemetry]: {e.Message}");
            }
        }

        public static void SetRevitUserInfo(string user, string version)
        {
            _user = user;
            _hostVersion = version;
        }

        /// <summary>
        /// Posts the pending records and this session's record as one JSON array and waits for the
        /// answer. Success deletes the cache file; any failure writes all of them to it instead.
        /// </summary>
        public static void SendTelemetryOnShutdown()
        {
            var records = new List<TelemetryRecord>(_pending)
            {
                new TelemetryRecord
                {
                    App = _app,
                    Category = _category,
                    User = _user,
                    HostVersion = _hostVersion,
                    Start = _start.ToString("o"),
                    End = DateTime.UtcNow.ToString("o")
                }
            };
            _pending.Clear();

            bool sent;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(records), Encoding.UTF8, "application/json");
                // Task.Run keeps the blocking wait off the host's UI synchronization context.
                using (var response = Task.Run(() => HttpClient.PostAsync(AppConfig.ServerUrl + "/telemetry", content))
                           .GetAwaiter().GetResult())
                {
                    sent = response.IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[LanvoRo Telemetry]: {e.Message}");
                sent = false;
            }

            try
            {
                if (sent)
                {
                    if (File.Exists(CacheFilePath)) File.Delete(CacheFilePath);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(CacheFilePath));
                    File.WriteAllText(CacheFilePath, JsonConvert.SerializeObject(records, Formatting.Indented));
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[LanvoRo Telemetry]: {e.Message}");
            }
        }

        private class TelemetryRecord
        {
            [JsonProperty("app")] public string App { get; set; }
            [JsonProperty("category")] public string Category { get; set; }
            [JsonProperty("user")] public string User { get; set; }
            [JsonProperty("hostVersion")] public string HostVersion { get; set; }
            // UTC, ISO 8601 round-trip format, e.g. 2024-05-01T08:30:00.0000000Z.
            [JsonProperty("start")] public string Start { get; set; }
            [JsonProperty("end")] public string End { get; set; }
        }
    }
}
