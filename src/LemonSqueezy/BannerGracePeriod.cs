using System;
using System.Globalization;
using System.IO;

namespace LanvoRo.LemonSqueezy
{
    /// <summary>
    /// Days the banner stays hidden after the first use, counted from a date kept in the LanvoRo
    /// folder.
    /// </summary>
    public static class BannerGracePeriod
    {
        public const int GracePeriodDays = 14;

        private static string FirstUseFilePath =>
            Path.Combine(AppConfig.Instance.Paths.LanvoRoPath, "LanvoRoFirstUse.txt");

        /// <summary>
        /// The first call records the first-use date (UTC, round-trip format); an unreadable
        /// file counts as a first use and is rewritten. True once GracePeriodDays have passed.
        /// </summary>
        public static bool IsGracePeriodExpired()
        {
            var path = FirstUseFilePath;
            DateTime firstUse;
            if (!TryReadFirstUse(path, out firstUse))
            {
                firstUse = DateTime.UtcNow;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, firstUse.ToString("o", CultureInfo.InvariantCulture));
            }

            return DateTime.UtcNow - firstUse >= TimeSpan.FromDays(GracePeriodDays);
        }

        private static bool TryReadFirstUse(string path, out DateTime firstUse)
        {
            firstUse = default;
            try
            {
                if (!File.Exists(path)) return false;
                if (!DateTime.TryParse(File.ReadAllText(path).Trim(), CultureInfo.InvariantCulture,
                        DateTimeStyles.RoundtripKind, out var parsed))
                    return false;
                firstUse = parsed.ToUniversalTime();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
