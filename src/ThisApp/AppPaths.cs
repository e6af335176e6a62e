/*
 * Computes the folder and file paths used by the add-in, all rooted at a LanvoRo folder under the
 * user's local application data. Per-app files go into a subfolder named by the config's AppName.
 * Donate and license files sit under a shared About folder, and language files sit under Language.
 * Each property is recalculated on access, and nothing is created on disk.
 */
using System;
using System.IO;

namespace LanvoRo.ThisApp
{
    public class AppPaths
    {
        private readonly AppConfigBase _config;
        private const string DonateFileName = "Donate.json";
        private const string RateUsFileName = "rateus.json";
        private const string LanguageFileName = "language.json";
        private const string AccessProLic = "LanvoRoAllAccessKey.json";

        /// <summary>
        /// For example LocalApplicationData\LanvoRo\&lt;AppName&gt;\TabColoringV8.json, the
        /// settings file the tab background handler polls.
        /// </summary>
        public string TabColoring => FilePath("TabColoringV8.json");
        public AppPaths(AppConfigBase config)
        {
            _config = config;
        }

        private string FilePath(string fileName)
            => Path.Combine(AppFolderPath, fileName);
        public string LocalAppDataPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public string LanvoRoPath => Path.Combine(LocalAppDataPath, "LanvoRo");
        public string AboutPath => Path.Combine(LanvoRoPath, "About");

        public string LanguagePath => Path.Combine(LanvoRoPath, "Language");


        /// <summary>
        /// Per-app files sit under the shared LanvoRo folder, in a subfolder named by AppName from
        /// the config.
        /// </summary>
        public string AppFolderPath => Path.Combine(LanvoRoPath, _config.AppName);



        public string DonateFolderPath => Path.Combine(AboutPath, "Donate Apps");
        public string RateUsFilePath => Path.Combine(AppFolderPath, RateUsFileName);
        public string LanguageFilePath => Path.Combine(LanguagePath, LanguageFileName);
        /// <summary>
        /// Shared across apps: LocalApplicationData\LanvoRo\About\Donate Apps\Donate.json.
        /// </summary>
        public string DonateFilePath => Path.Combine(DonateFolderPath, DonateFileName);
        public string LogPath => Path.Combine(AppFolderPath , "Logs");
        public string SortSettingsPath => Path.Combine(AppFolderPath, "sort_settings.json");
        public string LogFilePath => FilePath("LanvoRoLog.txt");
        public string LicenseFolderPath => Path.Combine(AboutPath, "AllAccess");
        public string AccessLicenseLsFilePath => Path.Combine(LicenseFolderPath, AccessProLic);
    }
}
