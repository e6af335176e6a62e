/*
 * Address, HTTP client and JSON formatting shared by the donation licence code. The licence API
 * takes Basic credentials (consumer key and secret); none is kept in the code: they come from the
 * environment variables LANVORO_LMFWC_KEY and LANVORO_LMFWC_SECRET.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LicenseManagerForRvt.Helpers;

public static class BaseInfo
{
    public static string ApiBaseUrl => AppConfig.ServerUrl + "/wp-json/lmfwc/v2";

    /// <summary>
    /// A new client with the licence API's Basic credentials; without both environment variables
    /// it sends no Authorization header.
    /// </summary>
    public static HttpClient CreateAuthorizedClient()
    {
        var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        var key = Environment.GetEnvironmentVariable("LANVORO_LMFWC_KEY");
        var secret = Environment.GetEnvironmentVariable("LANVORO_LMFWC_SECRET");
        if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(secret))
        {
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(key + ":" + secret));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        }
        return client;
    }

    /// <summary>
    /// The JSON indented; text that is not JSON comes back unchanged.
    /// </summary>
    public static string FormatJson(string json)
    {
        try
        {
            return ParseJson(json).ToString(Formatting.Indented);
        }
        catch (Exception)
        {
            return json;
        }
    }

    /// <summary>
    /// Parses without turning date strings into dates, so they keep the server's text.
    /// </summary>
    internal static JToken ParseJson(string json)
    {
        using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
        var token = JToken.ReadFrom(reader);
        // Trailing text after the first value is not JSON either.
        if (reader.Read()) throw new JsonReaderException("Additional text after the JSON value.");
        return token;
    }

    /// <summary>
    /// Settings for reading licence JSON into the classes above, dates kept as text.
    /// </summary>
    internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
    {
        DateParseHandling = DateParseHandling.None
    };
}
