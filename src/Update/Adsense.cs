using System;
using System.Diagnostics;

namespace LanvoRo.Update
{
    /// <summary>
    /// Opens in the browser the page stored under a key of the version document (the ad redirect).
    /// </summary>
    public class Adsense
    {
        public Adsense(string key, string versionWeb)
        {
            // A missing key or any error opens nothing.
            try
            {
                var url = CheckUpdate.ReadVersionDocument(versionWeb)[key]?.ToString();
                if (string.IsNullOrEmpty(url)) return;

                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch (Exception e)
            {
                Debug.WriteLine($"[LanvoRo Adsense]: {e.Message}");
            }
        }
    }
}
