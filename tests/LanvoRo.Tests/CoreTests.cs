/*
 * Tests that a translation comes from the language file when the file has the key and falls back
 * to the given text otherwise. Also tests that the classes the ribbon buttons name are command
 * types in the assembly at DllFolder/AppName.dll. Each test starts from a fresh user folder given
 * by TestEnv.NewHome.
 */
using Autodesk.Revit.UI;
using LanvoRo.Config;
using LanvoRo.Localization;
using Xunit;

namespace LanvoRo.Tests;

public class CoreTests
{
    [Fact]
    public void Translate_GivesTheFileTextElseTheFallback()
    {
        TestEnv.NewHome();
        Assert.Equal("About", TranslationManager.Translate("Panel_About", "About"));

        TestEnv.NewHome();
        var file = AppConfig.Instance.Paths.LanguageFilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        File.WriteAllText(file, "{\"Panel_About\": \"Giới thiệu\"}");

        Assert.Equal("Giới thiệu", TranslationManager.Translate("Panel_About", "About"));
        // The file maps only Panel_About, so About_Donate still comes back as its fallback text.
        Assert.Equal("Donate", TranslationManager.Translate("About_Donate", "Donate"));
    }

    [Theory]
    [InlineData("LanvoRo.TabColors.ChangeTabsColorCommand")]
    [InlineData("LanvoRo.About.AboutWindowCmd")]
    [InlineData("LanvoRo.LemonSqueezy.LicManagerLsCmd")]
    public void RibbonButtonClasses_AreCommandsOfTheDllRibbonAppNames(string className)
    {
        TestEnv.NewHome();
        // RibbonApp points every button at DllFolder/AppName.dll.
        var config = AppConfig.Instance;
        var dll = Path.Combine(config.DllFolder, config.AppName + ".dll");
        Assert.Equal(dll, typeof(AppConfig).Assembly.Location);

        var type = typeof(AppConfig).Assembly.GetType(className);
        Assert.NotNull(type);
        Assert.True(typeof(IExternalCommand).IsAssignableFrom(type));
        // RibbonName supplies the namespace prefix, so the licence manager command's full name is
        // built from it.
        Assert.Equal("LanvoRo.LemonSqueezy.LicManagerLsCmd", config.RibbonName + ".LemonSqueezy.LicManagerLsCmd");
    }
}
