// Stand-in for the add-in's servers, on 127.0.0.1 (point the add-in at it with LANVORO_SERVER):
// the licence APIs (they always refuse), the version document, and the statistics and telemetry
// endpoints (each body received is appended to a file).
using System.Net;
using System.Text;
using System.Text.Json;

namespace LanvoRo.ServerStub;

public static class Program
{
    public static void Main(string[] args)
    {
        var port = 5080;
        var dataDir = AppContext.BaseDirectory;
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") dataDir = args[i + 1];
        }

        using var listener = StubServer.Start(port, dataDir);
        Console.WriteLine($"Listening on http://127.0.0.1:{port}/ (data: {dataDir}); Ctrl+C stops.");
        Thread.Sleep(Timeout.Infinite);
    }
}

public static class StubServer
{
    private const string LicensePrefix = "/wp-json/lmfwc/v2";
    private static readonly object WriteLock = new();

    /// <summary>Starts answering on 127.0.0.1:port; the version document and the logs live in dataDir.</summary>
    public static HttpListener Start(int port, string dataDir)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch { break; }
                _ = Task.Run(() => Answer(context, dataDir));
            }
        });
        return listener;
    }

    private static void Answer(HttpListenerContext context, string dataDir)
    {
        var request = context.Request;
        var path = request.Url!.AbsolutePath.TrimEnd('/');
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

        var (status, answer) = Route(request.HttpMethod, path, body, dataDir);
        var bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private static (int, string) Route(string method, string path, string body, string dataDir)
    {
        if (method == "GET" && path == "/version.json")
        {
            var file = Path.Combine(dataDir, "version.json");
            return File.Exists(file) ? (200, File.ReadAllText(file)) : (404, "{}");
        }

        // The namespace index answers here with an empty routes object, whereas a real REST
        // namespace index lists the routes that it serves.
        if (method == "GET" && path == LicensePrefix)
            return (200, JsonSerializer.Serialize(new { @namespace = "lmfwc/v2", routes = new { } }));

        // Donation licences: validate, activate (reactivate) and deactivate are always refused.
        if (method == "GET" && path.StartsWith(LicensePrefix + "/licenses/"))
        {
            var key = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
            var error = new Dictionary<string, object>
            {
                ["success"] = false,
                ["data"] = new Dictionary<string, object>
                {
                    ["errors"] = new Dictionary<string, string[]>
                    {
                        ["lmfwc_rest_data_error"] = [$"License Key: {key} could not be found."]
                    },
                    ["error_data"] = new Dictionary<string, object>
                    {
                        ["lmfwc_rest_data_error"] = new { status = 404 }
                    }
                }
            };
            return (404, JsonSerializer.Serialize(error));
        }

        // Store licences (activate, deactivate, validate): always refused.
        if (method == "POST" && path.StartsWith("/v1/licenses/"))
        {
            var flag = path.Substring("/v1/licenses/".Length) switch
            {
                "activate" => "activated",
                "deactivate" => "deactivated",
                _ => "valid"
            };
            var refusal = new Dictionary<string, object?>
            {
                [flag] = false,
                ["error"] = "license_key not found.",
                ["license_key"] = null,
                ["instance"] = null,
                ["meta"] = null
            };
            return (404, JsonSerializer.Serialize(refusal));
        }

        if (method == "POST" && (path == "/stats" || path == "/telemetry"))
        {
            lock (WriteLock)
            {
                Directory.CreateDirectory(dataDir);
                File.AppendAllText(Path.Combine(dataDir, path.Substring(1) + ".log"),
                    body.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
            }
            return (200, "{\"ok\":true}");
        }

        return (404, "{\"error\":\"not found\"}");
    }
}
