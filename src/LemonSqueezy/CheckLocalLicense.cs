using System;
using System.IO;
using Newtonsoft.Json;

namespace LanvoRo.LemonSqueezy
{
    /// <summary>
    /// Reads the pass saved by LicenseManagerLs. Local only: it runs while the ribbon is built.
    /// </summary>
    public static class CheckLocalLicense
    {
        /// <summary>
        /// True only for a saved pass that is active, unexpired and was activated on this machine
        /// by this Windows login. A missing or unreadable file, or any error, gives false.
        /// </summary>
        public static bool CheckLicenseAndLogin()
        {
            try
            {
                var pass = LsSavedPass.Load(AppConfig.Instance.Paths.AccessLicenseLsFilePath);
                if (pass?.LicenseKey == null) return false;
                if (pass.LicenseKey.Status != "active") return false;
                if (pass.LicenseKey.ExpiresAt.HasValue && pass.LicenseKey.ExpiresAt.Value <= DateTimeOffset.UtcNow)
                    return false;
                return pass.MachineName == Environment.MachineName && pass.WindowsLogin == Environment.UserName;
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The pass saved after a successful activation: the store's answer fields that are needed,
    /// plus the machine and Windows login that activated it. Plain JSON.
    /// </summary>
    public class LsSavedPass
    {
        [JsonProperty("license_key")]
        public LicenseKeyPart LicenseKey { get; set; }

        [JsonProperty("instance")]
        public InstancePart Instance { get; set; }

        public string MachineName { get; set; }
        public string WindowsLogin { get; set; }

        public class LicenseKeyPart
        {
            [JsonProperty("id")] public long Id { get; set; }
            [JsonProperty("status")] public string Status { get; set; }
            [JsonProperty("key")] public string Key { get; set; }
            [JsonProperty("expires_at")] public DateTimeOffset? ExpiresAt { get; set; }
        }

        public class InstancePart
        {
            [JsonProperty("id")] public string Id { get; set; }
            [JsonProperty("name")] public string Name { get; set; }
        }

        /// <summary>
        /// Null when the file does not exist; throws when it cannot be read or parsed.
        /// </summary>
        public static LsSavedPass Load(string path)
        {
            if (!File.Exists(path)) return null;
            return JsonConvert.DeserializeObject<LsSavedPass>(File.ReadAllText(path));
        }

        public void Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
