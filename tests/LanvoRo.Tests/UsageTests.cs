using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.Config;
using LanvoRo.LemonSqueezy;
using LanvoRo.SendError;
using Newtonsoft.Json.Linq;
using Xunit;
using HostApplication = Autodesk.Revit.ApplicationServices.Application;

namespace LanvoRo.Tests;

public class UsageTests
{
    /// <summary>
    /// Does nothing but succeed, so only BaseCommand's own work around ExecuteCommand is under
    /// test.
    /// </summary>
    private sealed class CountedCommand : BaseCommand
    {
        protected override Result ExecuteCommand(ExternalCommandData commandData, ref string message, ElementSet elements)
            => Result.Succeeded;
    }

    private static int SavedCount() =>
        JObject.Parse(File.ReadAllText(AppConfig.Instance.Paths.RateUsFilePath)).Value<int>("CountLanvoRo");

    [Fact]
    public void EachCommandRun_CountsOneMoreInTheUsageFile()
    {
        TestEnv.NewHome();
        var data = new ExternalCommandData
        {
            Application = new UIApplication
            {
                Application = new HostApplication { Username = "alice", LoginUserId = "id-1", VersionNumber = "2025" }
            }
        };
        var message = "";

        Assert.Equal(Result.Succeeded, new CountedCommand().Execute(data, ref message, new ElementSet()));
        // The first run's saved value is the baseline, so the test holds whatever count a fresh
        // folder starts from.
        var first = SavedCount();
        new CountedCommand().Execute(data, ref message, new ElementSet());

        Assert.Equal(first + 1, SavedCount());
    }

    [Fact]
    public void UsageRow_ReachesTheStatisticsServerWithItsProgramField()
    {
        TestEnv.NewHome();
        var program = "ColorTabs/ ChangeTabsColorCommand-" + AppConfig.AssemVersion;

        new SpreadSheetConnector("ColorTabs", AppConfig.Instance.DllFolder)
            .SendDataSheet("alice", "id-1", "2025", program, null, "No Error", "C:\\p.rvt", 12);

        var row = TestEnv.ReceivedLines("stats.log").Split('\n').Select(l => l.Trim())
            .Last(l => l.Contains("alice"));
        Assert.Equal(program, JObject.Parse(row).Value<string>("program"));
    }

    [Fact]
    public void Telemetry_IsSentAtShutdown()
    {
        TestEnv.NewHome();
        LanvoRoTelemetry.Configure("ColorTabs", "others");
        LanvoRoTelemetry.InitializeCache();
        LanvoRoTelemetry.SetRevitUserInfo("telemetry-user-1", "2025");

        LanvoRoTelemetry.SendTelemetryOnShutdown();

        Assert.Contains("telemetry-user-1", TestEnv.ReceivedLines("telemetry.log"));
    }

    [Fact]
    public void Telemetry_WhenTheServerIsDown_IsCachedAndSentAtTheNextStart()
    {
        TestEnv.NewHome();
        TestEnv.ServerDown();
        LanvoRoTelemetry.Configure("ColorTabs", "others");
        LanvoRoTelemetry.InitializeCache();
        LanvoRoTelemetry.SetRevitUserInfo("offline-user", "2025");
        LanvoRoTelemetry.SendTelemetryOnShutdown();
        Assert.DoesNotContain("offline-user", TestEnv.ReceivedLines("telemetry.log"));

        // The second start repeats Configure, InitializeCache and SetRevitUserInfo, now with the
        // server reachable.
        Environment.SetEnvironmentVariable("LANVORO_SERVER", TestEnv.ServerUrl);
        LanvoRoTelemetry.Configure("ColorTabs", "others");
        LanvoRoTelemetry.InitializeCache();
        LanvoRoTelemetry.SetRevitUserInfo("next-start-user", "2025");
        LanvoRoTelemetry.SendTelemetryOnShutdown();

        // The offline user must appear in the same posted line as the next start's user, showing
        // that the cached telemetry went out with that post.
        var sent = TestEnv.ReceivedLines("telemetry.log").Split('\n').Last(l => l.Contains("next-start-user"));
        Assert.Contains("offline-user", sent);
    }
}
