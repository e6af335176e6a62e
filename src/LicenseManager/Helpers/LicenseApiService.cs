/*
 * Calls of the About window to the licence server: a ping before activating, and the activation
 * of a key for this PC's name.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LicenseManagerForRvt.Helpers;

public class LicenseApiService
{
    private readonly HttpClient _client = BaseInfo.CreateAuthorizedClient();

    /// <summary>
    /// True when the licence server answers at all (any HTTP status); false with the reason when it
    /// cannot be reached. The key is not sent. Never throws.
    /// </summary>
    public async Task<(bool, string message, string rawJson)> PingAsync(string key)
    {
        try
        {
            using var response = await _client.GetAsync(BaseInfo.ApiBaseUrl);
            var body = await response.Content.ReadAsStringAsync();
            return (true, "✅ Connected to license server.", body);
        }
        catch (Exception ex)
        {
            // HttpClient reports its timeout as a cancellation.
            var reason = ex is TaskCanceledException ? "the request timed out." : ex.GetBaseException().Message;
            return (false, "❌ Cannot reach license server: " + reason, "");
        }
    }

    /// <summary>
    /// Activates the key with instance as the activation's label. On success the licence with its
    /// activation and the indented answer; otherwise null and the answer as received. Network
    /// errors are thrown to the caller, which shows them.
    /// </summary>
    public async Task<(LicenseInfo, string json)> ActivateLicenseAsync(string key, string instance)
    {
        var url = $"{BaseInfo.ApiBaseUrl}/licenses/activate/{Uri.EscapeDataString(key)}?label={Uri.EscapeDataString(instance)}";
        using var response = await _client.GetAsync(url);
        var body = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode) return (null, body);

        JObject data;
        try
        {
            var root = BaseInfo.ParseJson(body);
            data = (bool?)root["success"] == true ? root["data"] as JObject : null;
        }
        catch (Exception)
        {
            // Not JSON, or not the licence API's shape.
            data = null;
        }
        if (data == null) return (null, body);

        var serializer = Newtonsoft.Json.JsonSerializer.Create(BaseInfo.JsonSettings);
        var license = data.ToObject<LicenseInfo>(serializer);
        return (license, BaseInfo.FormatJson(body));
    }
}
