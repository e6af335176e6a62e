using System.Net;
using System.Net.Sockets;
using LanvoRo.ServerStub;
using Xunit;

// The add-in keeps its state in statics, a per-user folder and one server setting: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanvoRo.Tests;

/// <summary>
/// The server stand-in on 127.0.0.1 and a fresh per-user folder (XDG_DATA_HOME) for each test.
/// </summary>
public static class TestEnv
{
    public static readonly string ServerData = Directory.CreateTempSubdirectory("lanvoro-server-").FullName;
    public static readonly string ServerUrl;
    private static readonly HttpListener Server;

    static TestEnv()
    {
        var port = FreePort();
        Server = StubServer.Start(port, ServerData);
        ServerUrl = $"http://127.0.0.1:{port}";
    }

    /// <summary>A new empty user folder, with the add-in pointed at the running server stand-in.</summary>
    public static string NewHome()
    {
        var home = Directory.CreateTempSubdirectory("lanvoro-home-").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        Environment.SetEnvironmentVariable("LANVORO_SERVER", ServerUrl);
        return home;
    }

    /// <summary>Points the add-in at a port where nothing listens.</summary>
    public static void ServerDown() =>
        Environment.SetEnvironmentVariable("LANVORO_SERVER", $"http://127.0.0.1:{FreePort()}");

    public static string ReceivedLines(string log)
    {
        var file = Path.Combine(ServerData, log);
        return File.Exists(file) ? File.ReadAllText(file) : "";
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
