using LanvoRo.Config;
using LicenseManagerForRvt.Helpers;
using Newtonsoft.Json;
using Xunit;

namespace LanvoRo.Tests;

public class DonationLicenceTests
{
    [Fact]
    public async Task Ping_SucceedsWhenTheServerAnswers_AndFailsWithAReasonWhenItDoesNot()
    {
        TestEnv.NewHome();
        var (up, _, _) = await new LicenseApiService().PingAsync("KEY-1");
        Assert.True(up);

        TestEnv.ServerDown();
        var (down, reason, _) = await new LicenseApiService().PingAsync("KEY-1");
        Assert.False(down);
        Assert.False(string.IsNullOrWhiteSpace(reason));
    }

    [Fact]
    public async Task Activate_ReturnsNoLicenceAndTheServersErrorBody()
    {
        TestEnv.NewHome();

        var (license, json) = await new LicenseApiService().ActivateLicenseAsync("KEY-1", Environment.MachineName);

        Assert.Null(license);
        Assert.Contains("lmfwc_rest_data_error", json);
    }

    [Fact]
    public void ReadLanvoRoLic_ReportsNoLicenceForAMissingFileAndForAFileThatIsNoSavedLicence()
    {
        var home = TestEnv.NewHome();
        var file = Path.Combine(home, "Donate.json");
        Assert.Equal((false, null), ReadLicHelper.ReadLanvoRoLic(file, out _));

        // Unencrypted JSON must not pass as a saved licence, and the refusal must come with a
        // message.
        File.WriteAllText(file, "{\"licenseKey\": \"plain text, not encrypted\"}");
        Assert.Equal((false, null), ReadLicHelper.ReadLanvoRoLic(file, out var message));
        Assert.False(string.IsNullOrWhiteSpace(message));

        // Even when properly encrypted, content without licence fields still gives no licence.
        File.WriteAllText(file, EncryptHelper.EncryptString("{\"note\": \"no licence here\"}"));
        Assert.Equal((false, null), ReadLicHelper.ReadLanvoRoLic(file, out _));
    }

    /// <summary>
    /// Writes an encrypted licence to the add-in's donation file path, valid for 365 days from a
    /// creation time long past, so it is already expired.
    /// </summary>
    private static string SaveExpiredLicence()
    {
        var file = AppConfig.Instance.Paths.DonateFilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        var expired = new LicenseInfo
        {
            id = 7, licenseKey = "KEY-OLD", createdAt = "2020-01-01 00:00:00", validFor = 365,
            activationData = new ActivationData { id = 1, token = "t1" }
        };
        File.WriteAllText(file, EncryptHelper.EncryptString(JsonConvert.SerializeObject(expired)));
        return file;
    }

    [Fact]
    public void ReadLanvoRoLic_AnExpiredLicenceIsReadableButNotValid()
    {
        TestEnv.NewHome();
        var file = SaveExpiredLicence();

        // Reading still decrypts the file and returns its info alongside false, which is why the
        // key can be checked below.
        var (valid, info) = ReadLicHelper.ReadLanvoRoLic(file, out _);

        Assert.False(valid);
        Assert.Equal("KEY-OLD", info.licenseKey);
    }

    [Fact]
    public async Task CheckDonateLic_KeepsTheLicenceWhenTheServerIsDown_AndDropsItWhenTheServerRefuses()
    {
        TestEnv.NewHome();
        var file = SaveExpiredLicence();

        // With no server reachable, the check cannot get a verdict, and the saved file must
        // survive.
        TestEnv.ServerDown();
        await ReadLicHelper.CheckDonateLicAsync();
        Assert.True(File.Exists(file));

        Environment.SetEnvironmentVariable("LANVORO_SERVER", TestEnv.ServerUrl);
        await ReadLicHelper.CheckDonateLicAsync();
        Assert.False(File.Exists(file));
    }
}
