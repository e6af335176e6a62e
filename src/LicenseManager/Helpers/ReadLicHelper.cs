/*
 * Reads the saved donation licence (the encrypted file the About window writes) and checks it
 * with the licence server.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LicenseManagerForRvt.Helpers;

public static class ReadLicHelper
{
    /// <summary>
    /// The value the About window stores in expiresAt for a licence without end.
    /// </summary>
    private const string NoExpiry = "♾";

    /// <summary>
    /// Three outcomes: a valid licence gives (true, info); a readable licence that has expired gives
    /// (false, info); no licence (missing file, not decryptable, not a licence) gives (false, null).
    /// message says which. Never throws.
    /// </summary>
    public static (bool, LicenseInfo) ReadLanvoRoLic(string path, out string message)
    {
        LicenseInfo info;
        try
        {
            if (!File.Exists(path))
            {
                message = "No license found: there is no license file.";
                return (false, null);
            }

            string json;
            try
            {
                json = EncryptHelper.DecryptFileToString(path);
            }
            catch (Exception)
            {
                message = "No license found: the license file cannot be read.";
                return (false, null);
            }

            info = JsonConvert.DeserializeObject<LicenseInfo>(json, BaseInfo.JsonSettings);
            // The About window shows the licence from these: the creation date must be a date and
            // the activation must be there.
            if (info == null || string.IsNullOrWhiteSpace(info.licenseKey) || info.activationData == null
                || !DateTime.TryParse(info.createdAt, out var createdAt))
            {
                message = "No license found: the license file holds no license.";
                return (false, null);
            }

            var expiry = ExpiryOf(info, createdAt);
            if (expiry.HasValue && expiry.Value <= DateTime.UtcNow)
            {
                message = $"❌ License expired on {expiry.Value:yyyy-MM-dd}.";
                return (false, info);
            }

            message = expiry.HasValue
                ? $"✅ License active until {expiry.Value:yyyy-MM-dd}."
                : "✅ License active.";
            return (true, info);
        }
        catch (Exception ex)
        {
            message = "No license found: " + ex.Message;
            return (false, null);
        }
    }

    /// <summary>
    /// The end of the licence (UTC): expiresAt when set, else createdAt plus validFor days; null
    /// when it has no end. An expiresAt that is not a date throws.
    /// </summary>
    private static DateTime? ExpiryOf(LicenseInfo info, DateTime createdAt)
    {
        if (!string.IsNullOrWhiteSpace(info.expiresAt) && info.expiresAt != NoExpiry)
            return DateTime.Parse(info.expiresAt, CultureInfo.InvariantCulture);
        if (string.IsNullOrWhiteSpace(info.expiresAt) && info.validFor is > 0)
            return createdAt.AddDays(info.validFor.Value);
        return null;
    }

    /// <summary>
    /// Asks the licence server whether the saved licence is still valid and deletes the saved file
    /// when the server says it is not. A server that cannot be reached, or that fails for its own
    /// reasons (refused credentials, server error), leaves the file. Never throws.
    /// </summary>
    public static async Task CheckDonateLicAsync()
    {
        try
        {
            var path = AppConfig.Instance.Paths.DonateFilePath;
            var (_, info) = ReadLanvoRoLic(path, out _);
            if (info == null) return;

            using var client = BaseInfo.CreateAuthorizedClient();
            var url = $"{BaseInfo.ApiBaseUrl}/licenses/validate/{Uri.EscapeDataString(info.licenseKey)}";
            using var response = await client.GetAsync(url);
            var body = await response.Content.ReadAsStringAsync();

            if (IsRefused(response.StatusCode, body)) File.Delete(path);
        }
        catch (Exception)
        {
            // Network failure, timeout or file error: keep the licence as it is.
        }
    }

    /// <summary>
    /// True when the answer says the licence is not valid: "success": false, or another client
    /// error. Refused credentials (401, 403) and server errors (5xx) say nothing about the licence.
    /// </summary>
    private static bool IsRefused(HttpStatusCode status, string body)
    {
        var code = (int)status;
        if (status == HttpStatusCode.Unauthorized || status == HttpStatusCode.Forbidden || code >= 500)
            return false;

        try
        {
            var success = (bool?)BaseInfo.ParseJson(body)["success"];
            if (success.HasValue) return !success.Value;
        }
        catch (Exception)
        {
            // Not the licence API's JSON: judge by the status alone.
        }

        return code >= 400;
    }
}
