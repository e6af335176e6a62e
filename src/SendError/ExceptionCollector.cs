using System;

namespace LanvoRo.SendError
{
    public static class ExceptionCollector
    {
        /// <summary>
        /// Records the error for the next usage report, prefixed with the feature label
        /// (e.g. "[ColorTabs] System.Exception: ..."), and shows it in the error window.
        /// </summary>
        public static void ShowError(Exception ex, string feature)
        {
            var showError = new LanvoRo.LanvoRoConnect.ShowError(ex);
            LanvoRo.LanvoRoConnect.PluginActivityService.ReportError =
                $"[{feature}] {LanvoRo.LanvoRoConnect.PluginActivityService.ReportError}";
            showError.Show();
        }
    }
}
