/*
 * Records an exception for reporting and then displays it. The constructor stores the full text
 * where the next usage report picks it up and fills ErrorWindow's static messages, and Show opens
 * a non-modal ErrorWindow.
 */
using System;
using LanvoRo.SendError;

namespace LanvoRo.LanvoRoConnect
{
    public class ShowError
    {
        public ShowError(Exception ex)
        {
            PluginActivityService.ReportError = ex.ToString();
            ErrorWindow.ErrorMessage = ex.Message;
            ErrorWindow.ErrorMessageDetail = PluginActivityService.ReportError;
        }

        public void Show()
        {
            var mWd = new ErrorWindow(AppConfig.Instance.AppName, AppConfig.AssemVersion, AppConfig.Instance.DllFolder, AppConfig.Instance.Paths.LogPath);
            mWd.Show();
        }
    }
}
