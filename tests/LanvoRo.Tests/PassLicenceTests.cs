/*
 * Tests the local checks for the saved pass and for the banner's grace period, each in a fresh
 * user folder. CheckLicenseAndLogin must refuse a missing file, unreadable text, a pass saved for
 * another machine, and an expired pass for this machine and login. The grace period is driven by
 * LanvoRoFirstUse.txt, whose round-trip timestamp sets how many days ago first use was.
 */
using System.Globalization;
using LanvoRo.Config;
using LanvoRo.LemonSqueezy;
using Xunit;

namespace LanvoRo.Tests;

public class PassLicenceTests
{
    [Fact]
    public void CheckLicenseAndLogin_IsFalseWithoutASavedPassOfThisMachineAndLogin()
    {
        TestEnv.NewHome();
        var file = AppConfig.Instance.Paths.AccessLicenseLsFilePath;
        Assert.False(CheckLocalLicense.CheckLicenseAndLogin());

        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, "not a saved pass");
        Assert.False(CheckLocalLicense.CheckLicenseAndLogin());

        // Status is active with no expiry, so the only mismatch is the machine name.
        File.WriteAllText(file, $$"""
            {"license_key": {"id": 1, "status": "active", "key": "K", "expires_at": null},
             "instance": {"id": "i1", "name": "OTHER-PC"},
             "MachineName": "OTHER-PC", "WindowsLogin": "{{Environment.UserName}}"}
            """);
        Assert.False(CheckLocalLicense.CheckLicenseAndLogin());

        // Machine and login match here, so only the expired status and the past expiry can make it
        // fail.
        File.WriteAllText(file, $$"""
            {"license_key": {"id": 1, "status": "expired", "key": "K", "expires_at": "2020-01-01T00:00:00Z"},
             "instance": {"id": "i1", "name": "{{Environment.MachineName}}"},
             "MachineName": "{{Environment.MachineName}}", "WindowsLogin": "{{Environment.UserName}}"}
            """);
        Assert.False(CheckLocalLicense.CheckLicenseAndLogin());
    }

    private static void RecordFirstUse(int daysAgo)
    {
        var file = Path.Combine(AppConfig.Instance.Paths.LanvoRoPath, "LanvoRoFirstUse.txt");
        File.WriteAllText(file, DateTime.UtcNow.AddDays(-daysAgo).ToString("o", CultureInfo.InvariantCulture));
    }

    [Fact]
    public void GracePeriod_RunsFromTheFirstUseAndExpiresAfterItsDays()
    {
        TestEnv.NewHome();
        Assert.False(BannerGracePeriod.IsGracePeriodExpired());
        Assert.False(BannerGracePeriod.IsGracePeriodExpired());

        // One day short of GracePeriodDays is still inside the period; one day past it is outside.
        RecordFirstUse(BannerGracePeriod.GracePeriodDays - 1);
        Assert.False(BannerGracePeriod.IsGracePeriodExpired());

        RecordFirstUse(BannerGracePeriod.GracePeriodDays + 1);
        Assert.True(BannerGracePeriod.IsGracePeriodExpired());
    }
}
