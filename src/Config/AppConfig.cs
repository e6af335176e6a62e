using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LanvoRo.ThisApp;

namespace LanvoRo.Config
{
    /// <summary>
    /// Settings of this add-in. Every server address is built from the one server setting,
    /// the environment variable LANVORO_SERVER.
    /// </summary>
    public class AppConfig : AppConfigBase
    {
        public static AppConfig Instance { get; } = new AppConfig();

        public static string AssemVersion => typeof(AppConfig).Assembly.GetName().Version.ToString(3);

        public static string ServerUrl
        {
            get
            {
                var server = Environment.GetEnvironmentVariable("LANVORO_SERVER");
                return (string.IsNullOrWhiteSpace(server) ? "https://tools.example" : server).TrimEnd('/');
            }
        }

        private ImageSource _iconWindow;

        public AppConfig()
        {
            Paths = new AppPaths(this);
            // The folders the windows and services write into without creating them.
            Directory.CreateDirectory(Paths.AppFolderPath);
            Directory.CreateDirectory(Paths.DonateFolderPath);
            Directory.CreateDirectory(Paths.LicenseFolderPath);
        }

        public override string AppName => "ColorTabs";
        public string RibbonName => "LanvoRo";
        public string AppId => "ColorTabs";
        public AppPaths Paths { get; }

        public string DllFolder => Path.GetDirectoryName(typeof(AppConfig).Assembly.Location);
        public string ImageFolder => Path.Combine(DllFolder, "Images");
        public string HelperPath => Path.Combine(DllFolder, AppName + ".chm");

        /// <summary>
        /// Read on first use; null when the icon file is not there.
        /// </summary>
        public ImageSource IconWindow => _iconWindow ??= LoadIcon(Path.Combine(ImageFolder, "LanvoRo_Logo_32.png"));

        public string DonateWeb => "https://tools.example/donate/";
        public string AppWeb => "https://tools.example/color-tabs/";
        public string VersionWeb => ServerUrl + "/version.json";

        // Rating prompt from the CountRating-th run on, every TanSuatRating runs.
        public int CountRating => 20;
        public int TanSuatRating => 20;

        // Ad redirect past CountWeb runs, every TanSuatWeb runs.
        public int CountWeb => 30;
        public int TanSuatWeb => 10;

        private static ImageSource LoadIcon(string path)
        {
            return File.Exists(path) ? new BitmapImage(new Uri(path, UriKind.Absolute)) : null;
        }
    }
}
